/*
 * Lets the user choose a measurement system, height, weight and birth date for App.profile, then
 * opens ProfilePage4. The constructor builds four fixed lists of ConvUnit entries whose values are
 * all centimetres or kilograms and differ only in their display text. It fills the height and
 * weight pickers from the pair that matches the stored units. Changing the units picker reads the
 * current picks from the other pair and reselects the nearest entry through PopulatePicker, and
 * Next writes the choices back before navigating. The constructor and both handlers report
 * exceptions through App.apc.PostException instead of letting them escape.
 */
using System;
using Acr.UserDialogs;
using brivaria.ibdfighter.Helper;
using System.Collections.Generic;
using UnitsNet;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using brivaria.ibdfighter.TxtResources;

namespace brivaria.ibdfighter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage3 : ContentPage
    {
        /// <summary>
        /// Both flags are only stored here and handed unchanged to ProfilePage4 when Next is
        /// clicked.
        /// </summary>
        private bool m_bGoingFromLoginPage;
        private bool m_bInitialProcess;

        //lists used to populate pickers
        List<ConvUnit> ListHeightMetric;
        List<ConvUnit> ListHeightImperial;
        List<ConvUnit> ListWeightMetric;
        List<ConvUnit> ListWeightImperial;

        public ProfilePage3(bool bGoingFromLoginPage, bool bInitialProcess)
        {
            try
            {
                m_bGoingFromLoginPage = bGoingFromLoginPage;
                m_bInitialProcess = bInitialProcess;
                InitializeComponent();

                UnitsPicker.Items.Add(TxtResource.txt_measurement_system_metric);
                UnitsPicker.Items.Add(TxtResource.txt_measurement_system_imperial);
                // The handler is attached before SelectedIndex is set, so the assignment below
                // already runs it while the four lists are still unassigned; PopulatePicker's null
                // check turns that first pass into a label and title update only.
                UnitsPicker.SelectedIndexChanged += UnitsPicker_SelectedIndexChanged;
                if (App.profile.AppUnits == Units.Metric)
                {
                    UnitsPicker.SelectedIndex = 0;
                }
                else {
                    UnitsPicker.SelectedIndex = 1;
                }

                //initialize lists
                ListHeightMetric = new List<ConvUnit>();
                ListHeightImperial = new List<ConvUnit>();
                ListWeightMetric = new List<ConvUnit>();
                ListWeightImperial = new List<ConvUnit>();

                //create lists that will supply pickers with converted values
                for (int i = 150; i < 210; i++)
                {
                    // 60 entries covering 150 to 209 cm, each showing its own number.
                    ConvUnit convunit = new ConvUnit()
                    {
                        Value = i,
                        Text = i.ToString(),
                    };
                    ListHeightMetric.Add(convunit);
                }
                // Steps one inch (2.54 cm) from 152.4 cm, giving 23 entries up to 208.28 cm;
                // rounding to two decimals drops the error that repeated addition builds up, so
                // eleven steps store 180.34.
                for (double i = 152.4; i < 210; i += 2.54)
                {
                    ConvUnit convunit = new ConvUnit()
                    {
                        Value = Math.Round(i, 2),
                        Text =UnitsNet.Length.FromCentimeters( Math.Round(i, 2) ).FeetInches.ToString(),
                    };
                    ListHeightImperial.Add(convunit);
                }
                for (int i = 40; i < 150; i++)
                {
                    // 110 entries covering 40 to 149 kg, each showing its own number.
                    ConvUnit convunit = new ConvUnit()
                    {
                        Value = i,
                        Text = i.ToString(),
                    };
                    ListWeightMetric.Add(convunit);
                }
                // Keeps the same whole-kilogram values as the metric list and converts only the
                // text to pounds with one decimal, so 40 kg shows as 88.2 and each step adds about
                // 2.2 lb.
                for (double i = 40; i < 150; i ++)
                {
                    ConvUnit convunit = new ConvUnit()
                    {
                        Value = i,
                        Text = UnitsNet.Mass.FromKilograms(i).Pounds.ToString("N1"),
                    };
                    ListWeightImperial.Add(convunit);
                }

                //populate pickers with values according to units (default is metric)
                if (App.profile.AppUnits == Units.Metric)
                {
                    // Both systems hold centimetre and kilogram values, so switching units
                    // reselects the nearest equivalent of the current choice.
                    PopulatePicker(ref HeightPicker, ListHeightMetric, App.profile.Height);
                    PopulatePicker(ref WeightPicker, ListWeightMetric, App.profile.Weight);
                    height_label.Text = TxtResource.txt_your_height_metric;
                    HeightPicker.Title = TxtResource.txt_set_your_height_metric;
                    weight_label.Text = TxtResource.txt_your_weight_metric;
                    WeightPicker.Title = TxtResource.txt_set_your_weight_metric;
                }
                else
                {
                    PopulatePicker(ref HeightPicker, ListHeightImperial, App.profile.Height);
                    PopulatePicker(ref WeightPicker, ListWeightImperial, App.profile.Weight);
                    height_label.Text = TxtResource.txt_your_height_imperial;
                    HeightPicker.Title = TxtResource.txt_set_your_height_imperial;
                    weight_label.Text = TxtResource.txt_your_weight_imperial;
                    WeightPicker.Title = TxtResource.txt_set_your_weight_imperial;
                }
                ButtonNext.Clicked += ButtonNext_Clicked;

                // DateBirth holds Unix seconds; only year, month and day reach the DatePicker, so
                // the time of day is dropped.
                DateTimeOffset dto = brivaria.ibdfighter.Helper.InterfaceHelper.FromUnixTimeSeconds(App.profile.DateBirth);
                datepick.Date = new DateTime(dto.Year, dto.Month, dto.Day);

                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception ex)
            {
                App.apc.PostException("ProfilePage3::ProfilePage3:Exception " + ex.ToString());
            }
        }

        //function setting the picker's items to the values in the list, also pre-selecting a value relative to the value input (only before user makes a choice)
        private void PopulatePicker(ref Picker picker, List<ConvUnit> list, double val)
        {
            // Returning here lets the early handler call from the constructor pass through before
            // the lists exist.
            if (list == null)
                return;
            picker.Items.Clear();
            foreach (ConvUnit units in list)
            {
                picker.Items.Add(units.Text);
                // Selects the first entry whose value is at least val, and only while nothing is
                // selected yet. For example, 172.5 cm picks 173 in the metric list, and 180 cm
                // picks 180.34 (5 ft 11 in) in the imperial list.
                if (picker.SelectedIndex == -1 && units.Value >= val)
                {
                    picker.SelectedIndex = picker.Items.Count - 1;
                }
            }
            // When no entry reaches val, for example a stored height above 209 cm, the first entry
            // is selected rather than the last one, so the picker never stays at -1.
            if (picker.SelectedIndex == -1)
            {
                picker.SelectedIndex = 0;
            }
        }

        //functions triggered when Units picker has detected a new choice was made
        private void UnitsPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // The values chosen in the other system carry over; before the pickers are filled,
                // the stored profile values are used.
                double height = HeightPicker.SelectedIndex == -1 ? App.profile.Height : (UnitsPicker.SelectedIndex == 0 ? ListHeightImperial : ListHeightMetric)[HeightPicker.SelectedIndex].Value;
                double weight = WeightPicker.SelectedIndex == -1 ? App.profile.Weight : (UnitsPicker.SelectedIndex == 0 ? ListWeightImperial : ListWeightMetric)[WeightPicker.SelectedIndex].Value;
                //populate pickers with units corresponding to corresponding converted values and reset text accordingly
                if (UnitsPicker.SelectedIndex == 0)
                {
                    PopulatePicker(ref HeightPicker, ListHeightMetric, height);
                    PopulatePicker(ref WeightPicker, ListWeightMetric, weight);
                    height_label.Text = TxtResource.txt_your_height_metric;
                    HeightPicker.Title = TxtResource.txt_set_your_height_metric;
                    weight_label.Text = TxtResource.txt_your_weight_metric;
                    WeightPicker.Title = TxtResource.txt_set_your_weight_metric;
                }
                else
                {
                    PopulatePicker(ref HeightPicker, ListHeightImperial, height);
                    PopulatePicker(ref WeightPicker, ListWeightImperial, weight);
                    height_label.Text = TxtResource.txt_your_height_imperial;
                    HeightPicker.Title = TxtResource.txt_set_your_height_imperial;
                    weight_label.Text = TxtResource.txt_your_weight_imperial;
                    WeightPicker.Title = TxtResource.txt_set_your_weight_imperial;
                }
            }
            catch (Exception ex)
            {
                App.apc.PostException("ProfilePage3::UnitsPicker_SelectedIndexChanged:Exception " + ex.ToString());
            }
        }

        //triggered by ButtonNext clicked: should save the date of birth and push the new page into the stack
        private async void ButtonNext_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Rebuilds a date-only DateTime and stores its Unix seconds narrowed to int.
                App.profile.DateBirth = (int)InterfaceHelper.ToUnixTimeSeconds(new DateTime(datepick.Date.Year, datepick.Date.Month, datepick.Date.Day));

                //depending on selected units saves the profile's height and weight accordingly (one unit even if pickers don't correspond to it)
                if (UnitsPicker.SelectedIndex == 0)
                {
                    App.profile.AppUnits = Units.Metric;
                    // PopulatePicker always leaves an entry selected in these non-empty lists, so
                    // the index points into the list that filled the picker. Both branches store
                    // centimetres and kilograms, so only AppUnits differs between them.
                    App.profile.Height = Convert.ToDouble(ListHeightMetric[HeightPicker.SelectedIndex].Value);
                    App.profile.Weight = Convert.ToDouble(ListWeightMetric[WeightPicker.SelectedIndex].Value);
                }
                else
                {
                    App.profile.AppUnits = Units.Imperial;
                    App.profile.Height = Convert.ToDouble(ListHeightImperial[HeightPicker.SelectedIndex].Value);
                    App.profile.Weight = Convert.ToDouble(ListWeightImperial[WeightPicker.SelectedIndex].Value);
                }
                // The two constructor flags travel on unchanged, and any failure in saving or
                // navigation is caught and posted below.
                await App.apc.PushAsync(Navigation, new ProfilePage4(m_bGoingFromLoginPage, m_bInitialProcess));
            }
            catch (Exception ex)
            {
                App.apc.PostException("ProfilePage3::ButtonNext_Clicked:Exception " + ex.ToString());
            }
        }
    }
}
