/*
 * Backs a settings page with a fixed list of twelve Person entries, each named from a string array
 * and given Age 1, plus a separate selection list that starts with the second entry. Its three
 * string properties raise a change notification only when the new value differs, by ordinal
 * comparison, from the stored one.
 */
using System;
using System.Collections.Generic;
using FreshMvvm;
using Xamarin.Forms;
using PrineNo.Helpers;

namespace PrineNo.Areas.Settings
{
    public class SettingsPageModel : FreshBasePageModel
    {
        private string inputText;
        private string inputError;
        private string placeHolderText;

        /// <summary>
        /// Both lists are get-only List instances, which raise no collection notifications, so
        /// items added after construction are not announced to bindings.
        /// </summary>
        public List<Person> ItemsSource { get; } = new List<Person>();
        public List<Person> SelectedItems { get; } = new List<Person>();

        public SettingsPageModel()
        {
            var items = new[]{"Java", "C#", "JavaScript", "PHP", "Perl", "C++", "Swift", "Kotlin", "Python", "Ruby", "Scala", "F#"};
            foreach (var item in items)
            {
                ItemsSource.Add(new Person{ Name = item, Age = 1});
            }

            // The selection holds the same object as ItemsSource[1] ("C#"), so reference
            // comparison matches it to the list entry; this needs the array to have at least two
            // names.
            SelectedItems.Add(ItemsSource[1]);
            // Set through the property, so PropertyChanged for PlaceHolderText fires already
            // during construction.
            PlaceHolderText = "Input text";
        }

        public string InputText
        {
            get => inputText;
            set
            {
                // Ordinal equality skips the notification for an unchanged value, and null equals
                // null, so assigning null to an already-null field raises nothing.
                if (string.Equals(inputText, value, StringComparison.Ordinal))
                    return;

                inputText = value;
                RaisePropertyChanged(nameof(InputText));
            }
        }

        public string InputError
        {
            get => inputError;
            set
            {
                if (string.Equals(inputError, value, StringComparison.Ordinal))
                    return;

                inputError = value;
                RaisePropertyChanged(nameof(InputError));
            }
        }

        public string PlaceHolderText
        {
            get => placeHolderText;
            set
            {
                if (string.Equals(placeHolderText, value, StringComparison.Ordinal))
                    return;

                placeHolderText = value;
                RaisePropertyChanged(nameof(PlaceHolderText));
            }
        }

        protected override void ViewIsAppearing(object sender, EventArgs e)
        {
            base.ViewIsAppearing(sender, e);
        }

        public class Person
        {
            public string Name { get; set; }
            public int Age { get; set; }
        }
    }
}
