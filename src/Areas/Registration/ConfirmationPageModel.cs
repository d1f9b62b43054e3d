/*
 * Page model for a confirmation screen whose one command pops the current page off the navigation
 * stack, passing any navigation error to Utils.HandleError.
 */
namespace PrineNo.Areas.Registration
{
    using System;

    using Helpers;

    using Xamarin.Forms;

    /// <inheritdoc />
    public class ConfirmationPageModel : FreshMvvm.FreshBasePageModel
    {
        public ConfirmationPageModel()
        {

        }

        public override void Init(object initData)
        {
            base.Init(initData);
        }

        /// <summary>
        /// The getter builds a new Command on every read rather than caching one, so each binding
        /// receives a fresh instance.
        /// </summary>
        public Command ReturnToLogin => new Command(
            execute: async () =>
                     {
                         try
                         {
                             await CoreMethods.PopPageModel(modal: false, animate: true);
                         }
                         catch (Exception e)
                         {
                             Utils.HandleError(e);
                         }
                     });

    }
}
