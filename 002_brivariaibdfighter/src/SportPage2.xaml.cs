/*
 * Records the user's activity level on a five-step scale. The constructor keeps the passed record
 * and adds a tap recognizer to each of the five scale views. Each tap handler sets the chosen
 * value and calls Continue. Continue writes that value into the record, posts it under the sport
 * category and returns to the start page.
 */
using System;
using Plugin.Settings;
using Plugin.Settings.Abstractions;
using Xamarin.Forms;

//Einleitung:
//Diese Seite wird angezeigt, wenn der Benutzer mit der IBD seine Aktivitätslevel aufzeichnet.
//Bewegung / Sport

namespace brivaria.ibdfighter
{
	public partial class SportPage2 : ContentPage
	{
		/// <summary>
		/// Record passed in by the caller; it gets the chosen intensity and is posted in Continue.
		/// </summary>
		private UserRecord record;
		/// <summary>
		/// Chosen value from 1 to 5, set by a tap handler just before Continue reads it.
		/// </summary>
		private int scale;

		public SportPage2(UserRecord item)
		{
			// Any setup failure is sent to PostException, so the constructor itself does not
			// throw.
			try
			{
                record = item;
				InitializeComponent();

				//#### Gestenerkennung für "Klicken" hinzufügen
				var _Scale1_Clicked = new TapGestureRecognizer();
				_Scale1_Clicked.Tapped += Scale1_Clicked;
				Scale1.GestureRecognizers.Add(_Scale1_Clicked);

				var _Scale2_Clicked = new TapGestureRecognizer();
				_Scale2_Clicked.Tapped += Scale2_Clicked;
				Scale2.GestureRecognizers.Add(_Scale2_Clicked);

				var _Scale3_Clicked = new TapGestureRecognizer();
				_Scale3_Clicked.Tapped += Scale3_Clicked;
				Scale3.GestureRecognizers.Add(_Scale3_Clicked);

				var _Scale4_Clicked = new TapGestureRecognizer();
				_Scale4_Clicked.Tapped += Scale4_Clicked;
				Scale4.GestureRecognizers.Add(_Scale4_Clicked);

				var _Scale5_Clicked = new TapGestureRecognizer();
				_Scale5_Clicked.Tapped += Scale5_Clicked;
				Scale5.GestureRecognizers.Add(_Scale5_Clicked);

				//*** Page Track
				App.apc.GA_TrackScreen(this.ToString());
			}
			catch (Exception e1)
			{
				App.apc.PostException("SportPage2::SportPage2:Exception " + e1.ToString());
			}
		}

		//Weiter
		private void Continue()
		{
			// For example, tapping Scale3 stores 3 here.
			record.SportIntensity = scale; //Ausgewählten Wert übernehmen
            App.apc.GoingFrom = Helper.Category.sport;
		    App.apc.PostRecord(record, Helper.Category.sport);
            
            ((MainPage)Application.Current.MainPage).Detail.Navigation.PopToRootAsync(); //Zurück zur Startseite
			((MainPage)Application.Current.MainPage).IsPresented = false;
		}

		//klick Scale
		private void Scale1_Clicked(object sender, EventArgs e)
		{
			scale = 1; //Ausgewählter Wert
			Continue();
		}
		private void Scale2_Clicked(object sender, EventArgs e)
		{
			scale = 2;
			Continue();
		}
		private void Scale3_Clicked(object sender, EventArgs e)
		{
			scale = 3;
			Continue();
		}
		private void Scale4_Clicked(object sender, EventArgs e)
		{
			scale = 4;
			Continue();
		}
		private void Scale5_Clicked(object sender, EventArgs e)
		{
			scale = 5;
			Continue();
		}
	}
}
