/*
 * Lets the user pick a body temperature and stores it on a user record handed in by the caller.
 * The constructor fills a picker with temperatures from 36.5 °C up to below 42 °C. Celsius values
 * go in a parallel list, while the picker shows Fahrenheit text under imperial units. On send, the
 * selected index reads the Celsius value back, the record is posted as a symptom, and navigation
 * returns to the root page.
 */
using System;
using System.Collections.Generic;
using UnitsNet;
using UnitsNet.Units;
using Xamarin.Forms;
using brivaria.ibdfighter.Helper;

namespace brivaria.ibdfighter
{
    public partial class TemperaturePage : ContentPage
    {
        UserRecord record;
        List<ConvUnit> ListTemperature;

        public TemperaturePage(UserRecord item)
        {
            try
            {
                // current record
                record = item;

                InitializeComponent();
                ButtonSend.Clicked += ButtonSend_Clicked;


                // create picker
                ListTemperature = new List<ConvUnit>();
                // Adding 0.1 to a double builds up rounding error, so each value is rounded to one
                // decimal before it is stored.
                for (double i = 36.5; i < 42; i = i + 0.1)
                {
                    // Value stays in Celsius whatever the units. Only Text is converted, so 37.0
                    // °C displays as 98.60.
                    var item2 = new ConvUnit
                    {
                        Value = Math.Round(i, 1),
                        Text = App.profile.AppUnits == Units.Metric ? Math.Round(i, 1).ToString() : Temperature.FromDegreesCelsius(i).DegreesFahrenheit.ToString("N2"),
                    };

                    ListTemperature.Add(item2);
                    DegreePicker.Items.Add(item2.Text);
                }

                // set default index
                DegreePicker.SelectedIndex = 0;

                // change units if it is imperial
                if (App.profile.AppUnits == Units.Imperial)
                {
                    header_units.Text = TxtResources.TxtResource.txt_record_temperature_degrees_F;
                    label_units.Text = TxtResources.TxtResource.txt_degrees_F;

                    DegreePicker.Title = TxtResources.TxtResource.txt_set_degrees_F;
                }

                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception ex)
            {
                // The failure is reported but not rethrown, so the page may open only partly set
                // up.
                App.apc.PostException("TemperaturePage::TemperaturePage:Exception " + ex.ToString());
            }
        }

        private void ButtonSend_Clicked(object sender, EventArgs e)
        {
            try
            {
                record.TemperatureEvent = true;// Temperature
                // The index is valid here only because the list and the picker items were added in
                // the same order.
                record.TemperatureValue = Convert.ToDouble(ListTemperature[DegreePicker.SelectedIndex].Value);

                App.apc.GoingFrom = Category.symptom;
                App.apc.PostRecord(record, Category.symptom);

                // pop
                ((MainPage)App.Current.MainPage).Detail.Navigation.PopToRootAsync();

                // move
                ((MainPage)App.Current.MainPage).IsPresented = false;
            }
            catch (Exception ex)
            {
                App.apc.PostException("TemperaturePage::ButtonSend_Clicked:Exception " + ex.ToString());
            }
        }
    }
}
