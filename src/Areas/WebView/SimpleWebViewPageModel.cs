/*
 * Page model that takes a URL string as navigation init data and exposes it as a bindable
 * property.
 */
using System;
using FreshMvvm;

namespace PrineNo.Areas.WebView
{
    public class SimpleWebViewPageModel : FreshBasePageModel
    {
        private string externalUrl;

        /// <summary>
        /// Raises change notification only when the new text differs ordinally.
        /// </summary>
        public string ExternalUrl { get => externalUrl; set { if (string.Equals(externalUrl, value, StringComparison.Ordinal)) return; externalUrl = value; RaisePropertyChanged(nameof(ExternalUrl)); } }

        public override void Init(object initData)
        {
            base.Init(initData);

            // A non-string init value makes this cast throw.
            if (initData != null)
                ExternalUrl = (string)initData;

        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
        }
    }
}
