/*
 * Lets the user pick a body weight from a fixed list and posts it on a user record. The
 * constructor fills the picker with whole kilograms from 40 to 149, labelled in kilograms or
 * pounds by the app's unit setting, and preselects the profile weight. Sending copies the chosen
 * kilogram value into the record, posts it and returns to the root page.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using brivaria.ibdfighter.TxtResources;

using UnitsNet;
using brivaria.ibdfighter.Helper;

namespace brivaria.ibdfighter
{
    public partial class WeightPage : ContentPage
    {
        UserRecord record;
        // neccesary for the WeightPicker datasource
        List<ConvUnit> ListWeight;

        public WeightPage(UserRecord item)
        {
            try
            {
                this.record = item;
                InitializeComponent();
                ButtonSend.Clicked += ButtonSend_Clicked;
                ListWeight = new List<ConvUnit>();
                // Stored values stay in kilograms whatever the display units; in imperial mode 70
                // kg is only labelled 154.3.
                for (int j = 40; j < 150; j++) // kg
                {
                    ConvUnit weight = new ConvUnit();
                    weight.Value = j;
                    weight.Text = (App.profile.AppUnits == Units.Metric) ? j.ToString() : UnitsNet.Mass.FromKilograms(j).Pounds.ToString("N1");
                    ListWeight.Add(weight);
                    WeightPicker.Items.Add(weight.Text);
                    // Selects the first entry at or above the profile weight, so 72.5 selects 73;
                    // a weight above 149 leaves nothing selected.
                    if (WeightPicker.SelectedIndex == -1 && weight.Value >= App.profile.Weight)
                    {
                        WeightPicker.SelectedIndex = WeightPicker.Items.Count-1;
                    }
                }

                if (App.profile.AppUnits == Units.Imperial)
                {
                    label_weightunit.Text = TxtResource.txt_lbs;
                }

                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception ex)
            {
                App.apc.PostException("WeightPage::WeightPage:Exception " + ex.ToString());
            }
        }

        void ButtonSend_Clicked(object sender, EventArgs e)
        {
            try
            {
                record.WeightEvent = true;
                // ListWeight and the picker items were filled in the same loop, so the picker
                // index reads the matching kilogram value.
                record.WeightValue = Convert.ToDouble(ListWeight[WeightPicker.SelectedIndex].Value);

                App.apc.GoingFrom = brivaria.ibdfighter.Helper.Category.weight;

                // post record to database
                App.apc.PostRecord(record, brivaria.ibdfighter.Helper.Category.weight);

                ((MainPage)Application.Current.MainPage).Detail.Navigation.PopToRootAsync();
                ((MainPage)Application.Current.MainPage).IsPresented = false;

            }
            catch (Exception ex)
            {
                App.apc.PostException("WeightPage::ButtonSend_Clicked:Exception " + ex.ToString());
            }
        }
    }
}
