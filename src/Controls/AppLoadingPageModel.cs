/*
 * Drives the loading screen and, when handed false, the exit path for a device that failed the
 * security check. Init reads the security flag. On a secure device the appearing and disappearing
 * hooks show and hide the shared loading dialog with Message. On an insecure one,
 * HandleInsecureDevice shows one blocking confirmation, reports the violations through
 * Utils.HandleError without a second alert, and closes the app through ICustomService. Dialogs,
 * IsSecure and Message raise PropertyChanged only when the value actually changes.
 */
using Acr.UserDialogs;
using FreshMvvm;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using PrineNo.Helpers;
using System.Runtime.CompilerServices;
using Core.Exceptions;
using PrineNo.Interfaces;

namespace PrineNo.Controls
{
    public class AppLoadingPageModel: FreshBasePageModel
    {
        protected internal int ForceRemovalSeconds = 0;

        private IUserDialogs dialogService;

        public IUserDialogs Dialogs
        {
            get => dialogService;
            set
            {
                if (Object.Equals(dialogService, value))
                    return;
                dialogService = value;
                this.RaisePropertyChanged(nameof(Dialogs));
            }
        }

        private bool isSecure;

        public bool IsSecure
        {
            get => isSecure;
            private set
            {
                if (isSecure == value)
                    return;
                isSecure = value;
                this.RaisePropertyChanged(nameof(IsSecure));
            }
        }

        private string message;

        public AppLoadingPageModel(IUserDialogs dialogs)
        {
            Dialogs = dialogs;
        }

        public override void Init(object initData)
        {
            base.Init(initData);

            // A null init value counts as secure; any other value must be a boxed bool or the cast
            // below throws InvalidCastException.
            if (initData == null)
            {
                initData = true;
            }

            IsSecure = (bool)initData;
            if (!IsSecure)
            {
                HandleInsecureDevice();
            }
        }

        public string Message
        {
            get => message;
            set
            {
                if (string.Equals(message, value, StringComparison.Ordinal))
                    return;

                message = value;
                RaisePropertyChanged(nameof(Message));
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);

            // Insecure devices never get the loading dialog, so nothing sits over the confirmation
            // shown by HandleInsecureDevice.
            if (!IsSecure) return;

            Dialogs.ShowLoading(Message);
        }

        protected override void ViewIsDisappearing(object sender, EventArgs e)
        {
            base.ViewIsDisappearing(sender, e);

            // Matches the guard in ViewIsAppearing, so HideLoading is only called when ShowLoading
            // was.
            if (!IsSecure) return;

            Dialogs.HideLoading();
        }

        private async void HandleInsecureDevice()
        {            
            var violations = App.JailBreaks();
            // This local is separate from the Message property and is the text the confirmation
            // displays.
            string message = "You cannot proceed as your device does not meet security requirements for this app";

            var violationsString = "";
            var violationsLog = "";

            // With violations A and B, the dialog lists A and B on separate lines and the logged
            // text becomes "A, B"; with no list, the short message is shown and the log text stays
            // empty.
            if (violations != null)
            {
                foreach(var violation in violations)
                {
                    violationsString = violationsString + violation + System.Environment.NewLine;
                }

                message = $"You cannot proceed as your device does not meet security requirements for this app. The following violations were detected: {System.Environment.NewLine} {violationsString}";
                violationsLog = string.Join(", ", violations);
            }
           
            // The report and the close only run after the user taps OK, and false keeps
            // HandleError from showing its own alert on top.
            await GetConfirmation(message);
            Utils.HandleError(new InsecureDeviceException("Insecure device detected"), violationsLog, false);
            ICustomService closeService = FreshMvvm.FreshIOC.Container.Resolve<ICustomService>();
            closeService.CloseApplication();
        }

        private async Task GetConfirmation(string message)
        {
            var title = "Jailbroken device detected";
            // Android gets the rooted wording; every other platform keeps the jailbroken title.
            if (Device.RuntimePlatform == "Android")
            {
                title = "Rooted device detected";
            }
            await Dialogs.ConfirmAsync(new ConfirmConfig
            {
                Message = message,
                OkText = "OK",
                Title = title
            });
        }
    }
}
