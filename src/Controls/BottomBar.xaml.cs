/*
 * Bottom tab bar that shows either the news bar or the my-tools bar, one at a time. A tap runs the
 * matching bindable command only when that command is set, reports it can execute, and CanTap is
 * true. The bar switches its visible tab before running the command. IsNews lets a binding or
 * caller set the visible tab without running any command.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace PrineNo.Controls
{
    public partial class BottomBar : Grid
    {
        public bool _canTap = false;
        
        public BottomBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Exactly one of the two bars is visible after each call: true shows news, false shows my
        /// tools.
        /// </summary>
        public void ToggleTabs(bool isNews)
        {
            if (isNews)
            {
                newsBar.IsVisible = true;
                myToolsBar.IsVisible = false;
            }
            else
            {
                newsBar.IsVisible = false;
                myToolsBar.IsVisible = true;
            }
        }

        void Handle_Tapped_News(object sender, EventArgs e)
        {
            // If any check fails, the tap is ignored and the visible tab stays as it was.
            if (NewsCommand != null && NewsCommand.CanExecute(null) && CanTap)
            {
                ToggleTabs(true);
                NewsCommand.Execute(null);    
            }
        }

        void Handle_Tapped_MyTools(object sender, EventArgs e)
        {
	        if (MyToolsCommand != null && MyToolsCommand.CanExecute(null) && CanTap)
	        {
		        ToggleTabs(false);
				MyToolsCommand.Execute(null);
			}
	    }

        public bool IsNews
        {
            set => ToggleTabs(value);
        }

		/// <summary>
		/// Starts true, so taps work until a caller turns them off.
		/// </summary>
		private bool _tapEnabled = true;

		public bool CanTap
		{
			get => _tapEnabled;
			set
			{
				if (_tapEnabled == value) return;
				_tapEnabled = value;
				OnPropertyChanged(nameof(CanTap));
			}
		}

		public ICommand NewsCommand
        {
            get => (ICommand) GetValue(NewsCommandProperty);
            set
            {
                // Returning early on an equal command avoids a redundant change notification.
                if (Equals(NewsCommand, value)) return;
                SetValue(NewsCommandProperty, value);
                OnPropertyChanged(nameof(NewsCommand));
            }
        }

        public ICommand MyToolsCommand
        {
            get => (ICommand)GetValue(MyToolsCommandProperty);
            set
            {
                if (Equals(MyToolsCommand, value)) return;
                SetValue(MyToolsCommandProperty, value);
                OnPropertyChanged(nameof(MyToolsCommand));
            }
        }

        /// <summary>
        /// The default is null, so taps do nothing until a command is bound.
        /// </summary>
        public static readonly BindableProperty NewsCommandProperty =
            BindableProperty.Create(nameof(NewsCommand), typeof(ICommand), typeof(BottomBar), null, BindingMode.OneWay);

        public static readonly BindableProperty MyToolsCommandProperty =
            BindableProperty.Create(nameof(MyToolsCommand), typeof(ICommand), typeof(BottomBar), null, BindingMode.OneWay);
    }
}
