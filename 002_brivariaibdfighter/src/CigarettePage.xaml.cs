/*
 * Lets the user pick a cigarette count, then saves it on the record, posts it under the cigarette
 * category and returns to the root page. Errors in setup or on send are reported through
 * PostException instead of being thrown.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace brivaria.ibdfighter
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class CigarettePage : ContentPage
	{
		UserRecord record;

		public CigarettePage (UserRecord item)
		{
			try
			{
				record = item;

				InitializeComponent();
				ButtonSend.Clicked += ButtonSend_Clicked;

				// Adds "1" to "4", because the bound is exclusive; index 0 preselects "1".
				for (int i = 1; i < 5; i++)
				{
					AmountPicker.Items.Add(i.ToString());
				}
				AmountPicker.SelectedIndex = 0;
				App.apc.GA_TrackScreen(ToString()); // track visited page
			}
			catch (Exception ex)
			{
				App.apc.PostException("CigarettePage::CigarettePage:Exception " + ex.ToString());
			}
		}

		void ButtonSend_Clicked(object sender, EventArgs e)
		{
			try
			{
				// Parses the chosen item's text back to an int; an out-of-range index throws and
				// is reported below.
				ProcessEntry(Convert.ToInt32(AmountPicker.Items[AmountPicker.SelectedIndex]));
			}
			catch (Exception ex)
			{
				App.apc.PostException("CigarettePage::ButtonSend_Clicked:Exception " + ex.ToString());
			}
		}

		void ProcessEntry(int amount)
		{
			record.CigaretteEvent = true;
			record.CigaretteAmount = amount;

			App.apc.GoingFrom = Helper.Category.cigarette;
			App.apc.PostRecord(record, Helper.Category.cigarette);

			(Application.Current.MainPage as MainPage).Detail.Navigation.PopToRootAsync();
			(Application.Current.MainPage as MainPage).IsPresented = false;
		}
	}
}
