/*
 * Records a symptom level chosen by tapping one of five elements. The constructor keeps the passed
 * record and wires a tap handler to each element. Each handler stores its number in scale and
 * calls Continue, which writes that level into the record, posts it under the symptom category,
 * returns the detail navigation to its root page and closes the side menu.
 */
using Acr.UserDialogs;
using System;

using Xamarin.Forms;

namespace brivaria.ibdfighter
{
	public partial class SymptomPage2 : ContentPage
	{
        private UserRecord record;
        private int scale;

        public SymptomPage2(UserRecord item)
		{
            try
            {
                record = item;

                InitializeComponent();

                TapGestureRecognizer gesture1 = new TapGestureRecognizer();
				gesture1.Tapped += Scale1_Clicked;
				Scale1.GestureRecognizers.Add(gesture1);

				TapGestureRecognizer gesture2 = new TapGestureRecognizer();
				gesture2.Tapped += Scale2_Clicked;
				Scale2.GestureRecognizers.Add(gesture2);

				TapGestureRecognizer gesture3 = new TapGestureRecognizer();
				gesture3.Tapped += Scale3_Clicked;
				Scale3.GestureRecognizers.Add(gesture3);

				TapGestureRecognizer gesture4 = new TapGestureRecognizer();
				gesture4.Tapped += Scale4_Clicked;
				Scale4.GestureRecognizers.Add(gesture4);

				TapGestureRecognizer gesture5 = new TapGestureRecognizer();
				gesture5.Tapped += Scale5_Clicked;
				Scale5.GestureRecognizers.Add(gesture5);

                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception ex)
            {
                // A failure during setup is posted instead of thrown, so the page is still
                // created.
                App.apc.PostException("SymptomPage2::SymptomPage2:Exception " + ex.ToString());
            }
        }

        private void Continue()
		{
            // The tapped value replaces any earlier SymptomLevel on the shared record.
            record.SymptomLevel = (int)scale;
			App.apc.GoingFrom = brivaria.ibdfighter.Helper.Category.symptom;
			App.apc.PostRecord(record, brivaria.ibdfighter.Helper.Category.symptom);
			((MainPage)Xamarin.Forms.Application.Current.MainPage).Detail.Navigation.PopToRootAsync();
			((MainPage)Xamarin.Forms.Application.Current.MainPage).IsPresented = false;
		}

		/// <summary>
		/// Each handler sets its own fixed level, so tapping Scale3 saves SymptomLevel 3.
		/// </summary>
		void Scale1_Clicked(object sender, EventArgs e)
		{
			scale = 1;
			Continue();
		}

		void Scale2_Clicked(object sender, EventArgs e)
		{
			scale = 2;
			Continue();
		}

		void Scale3_Clicked(object sender, EventArgs e)
		{
			scale = 3;
			Continue();
		}

		void Scale4_Clicked(object sender, EventArgs e)
		{
			scale = 4;
			Continue();
		}

		void Scale5_Clicked(object sender, EventArgs e)
		{
			scale = 5;
			Continue();
		}
	}
}
