/*
 * Supplies the Your Say landing page's fixed texts, border colours and four commands. Each command
 * pushes YoursayFormPageModel with its kind string as init data. The form keeps that string as
 * Kind and sends it with the message.
 */
using System;
using PrineNo.Areas.WebView;
using PrineNo.Helpers;
using Xamarin.Forms;

namespace PrineNo.Areas.Yoursay
{
    /// <summary>
    /// The four kinds of Your Say, each opening the form for its kind. The bottom bar's tabs leave the
    /// page as they do from a web view page.
    /// </summary>
    public class YoursayPageModel : WebViewPageModel
    {
        public string Title => "Your Say";
        public string TitleMessage => "Tell us what you think. Everything you send goes to the team that can act on it.";
        public string TypeOfPageText => "What would you like to do?";

        public string MakeSuggestionPage => "Make a suggestion";
        public string ProvideFeedbackPage => "Provide feedback";
        public string GiveComplimentPage => "Give a compliment";
        public string ReportIncidentPage => "Report a safety incident";

        /// <summary>
        /// One fixed hex colour per kind, paired by name with the kind's button.
        /// </summary>
        public Color MakeSuggestionBoarder => Color.FromHex("#0092BC");
        public Color ProvideFeedbackBoarder => Color.FromHex("#78BE20");
        public Color ComplimentBoarder => Color.FromHex("#CE0F69");
        public Color SafetyBoarder => Color.FromHex("#CF4520");

        /// <summary>
        /// Every get builds a fresh Command through OpenForm. The string passed here is the Kind
        /// that YourSayManager.SubmitYourSay later receives, so changing it changes what is sent.
        /// </summary>
        public Command MakeSuggestionButton => OpenForm("Suggestion");
        public Command ProvideFeedbackButton => OpenForm("Feedback");
        public Command GiveComplimentButton => OpenForm("Compliment");
        public Command ReportIncidentButton => OpenForm("Safety incident");

        /// <summary>
        /// Navigation errors go to Utils.HandleError instead of escaping the async lambda the
        /// Command runs.
        /// </summary>
        Command OpenForm(string kind) => new Command(async () =>
        {
            try
            {
                await CoreMethods.PushPageModel<YoursayFormPageModel>(kind);
            }
            catch (Exception ex)
            {
                Utils.HandleError(ex);
            }
        });
    }
}
