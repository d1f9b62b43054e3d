// Stand-in for FreshMvvm's page resolution (the package is not served here): XPageModel is shown by
// XPage, the class of the same name and namespace without "Model".
using System;
using Xamarin.Forms;

namespace FreshMvvm
{
    public static class FreshPageModelResolver
    {
        public static Page ResolvePageModel<T>(object initData = null) where T : FreshBasePageModel
        {
            var pageModel = (FreshBasePageModel)FreshIOC.Container.Resolve(typeof(T));
            var pageName = typeof(T).FullName.Substring(0, typeof(T).FullName.Length - "Model".Length);
            var pageType = typeof(T).Assembly.GetType(pageName)
                ?? throw new InvalidOperationException($"No page {pageName} for {typeof(T).FullName}.");
            var page = (Page)Activator.CreateInstance(pageType);
            pageModel.CurrentPage = page;
            pageModel.CoreMethods = new PageModelCoreMethods();
            pageModel.WireEvents(page);
            pageModel.Init(initData);
            page.BindingContext = pageModel;
            return page;
        }
    }

    public static class PageExtensions
    {
        public static FreshBasePageModel GetModel(this Page page) => page.BindingContext as FreshBasePageModel;
    }
}
