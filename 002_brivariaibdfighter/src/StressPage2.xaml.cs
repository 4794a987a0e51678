/*
 * Lets the user rate stress from 1 to 5 by tapping one of five elements on the page. Each tap sets
 * scale and calls Continue, which stores the value on the passed-in record and posts it under the
 * stress category. Continue then pops the detail navigation to its root and closes the side menu.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using brivaria.ibdfighter.Helper;

namespace brivaria.ibdfighter
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class StressPage2 : ContentPage
	{
		UserRecord record;
		/// <summary>
		/// Stays 0 until a tap; Continue is reached only through the tap handlers, so a posted
		/// level is always 1 to 5.
		/// </summary>
		int scale = 0;

		public StressPage2(UserRecord item)
		{
			try
			{
				this.record = item;
				InitializeComponent();
				// Each tap command calls its handler directly with this page as the sender.
				this.Scale1.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Scale1_Clicked(this, new EventArgs())) });
				this.Scale2.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Scale2_Clicked(this, new EventArgs())) });
				this.Scale3.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Scale3_Clicked(this, new EventArgs())) });
				this.Scale4.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Scale4_Clicked(this, new EventArgs())) });
				this.Scale5.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => Scale5_Clicked(this, new EventArgs())) });

				App.apc.GA_TrackScreen(this.ToString());
			}
			catch (Exception e)
			{
				// The exception is reported and swallowed, so the page can still open with some
				// taps unwired.
				App.apc.PostException("StressPage2::StressPage2:Exception " + e.ToString());
			}
		}

		private void Continue()
		{
			// Written into the caller's record object, so the caller sees the new level too.
			record.StressLevel = scale;

			App.apc.GoingFrom = Category.stress;
			App.apc.PostRecord(record, Category.stress);

			((MainPage)App.Current.MainPage).Detail.Navigation.PopToRootAsync();
			((MainPage)App.Current.MainPage).IsPresented = false;
		}

		void Scale1_Clicked(object sender, System.EventArgs e)
		{
			scale = 1;
			Continue();
		}

		void Scale2_Clicked(object sender, System.EventArgs e)
		{
			scale = 2;
			Continue();
		}

		void Scale3_Clicked(object sender, System.EventArgs e)
		{
			scale = 3;
			Continue();
		}

		void Scale4_Clicked(object sender, System.EventArgs e)
		{
			scale = 4;
			Continue();
		}

		void Scale5_Clicked(object sender, System.EventArgs e)
		{
			scale = 5;
			Continue();
		}
	}
}
