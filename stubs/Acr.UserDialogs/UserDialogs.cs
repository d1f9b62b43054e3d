// Stand-in for Acr.UserDialogs (the package is not served here): the dialog calls PrineNo makes. A
// platform head sets UserDialogs.Instance to its own implementation.
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        void Alert(string message, string title = null);
        void ShowLoading(string title = null);
        void HideLoading();
        Task<bool> ConfirmAsync(ConfirmConfig config);
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; set; }
    }
}
