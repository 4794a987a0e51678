/*
 * Second profile step: lets the user pick a disease from a three-item picker, shows a free-text
 * field only when the last item is chosen, and writes both values into App.profile when Next is
 * tapped before pushing ProfilePage3. The two constructor flags are kept only to pass on to that
 * next page, and every handler reports exceptions through App.apc.PostException instead of
 * rethrowing.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using UnitsNet;

namespace brivaria.ibdfighter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage2 : ContentPage
    {

        bool m_bGoingFromLoginPage;
        bool m_bInitialProcess;

        public ProfilePage2(bool bGoingFromLoginPage, bool bInitialProcess)
        {
            try
            {
                m_bGoingFromLoginPage = bGoingFromLoginPage;
                m_bInitialProcess = bInitialProcess;

                InitializeComponent();
                DiseasePicker.Items.Add(TxtResources.TxtResource.txt_illness_uc);
                DiseasePicker.Items.Add(TxtResources.TxtResource.txt_illness_crohn);
                DiseasePicker.Items.Add(TxtResources.TxtResource.txt_illness_other);

                // Subscribed before SelectedIndex is set below, so restoring the saved choice can
                // raise this handler and set the field's visibility to match.
                DiseasePicker.SelectedIndexChanged += DiseasePicker_SelectedIndexChanged;

                ButtonNext.Clicked += ButtonNext_Clicked;

                OtherDiseaseEntry.Text = "";
                DiseasePicker.SelectedIndex = App.profile.Disease;
                OtherDiseaseEntry.Text = App.profile.OtherDisease;
                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception ex)
            {
                // Nothing is rethrown, so any steps after the failing one are skipped and the page
                // still opens.
                App.apc.PostException("ProfilePage2::ProfilePage2:Exception " + ex.ToString());
            }
        }

        private async void ButtonNext_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The index is stored as-is, including -1 when nothing is picked, and the text is
                // saved even when its field is hidden.
                App.profile.Disease = DiseasePicker.SelectedIndex;
                App.profile.OtherDisease = OtherDiseaseEntry.Text;
                await App.apc.PushAsync(this.Navigation, new ProfilePage3(m_bGoingFromLoginPage, m_bInitialProcess));
            }
            catch (Exception ex)
            {
                App.apc.PostException("ProfilePage2::ButtonNext_Clicked:Exception " + ex.ToString());
            }    
        }

        private void DiseasePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                // With three items, only index 2 shows the extra field; index -1 (no selection)
                // hides it.
                if (DiseasePicker.SelectedIndex == DiseasePicker.Items.Count - 1)
                {
                    OtherDisease.IsVisible = true;
                }
                else
                {
                    OtherDisease.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                App.apc.PostException("ProfilePage2::DiseasePicker_SelectedIndexChanged:Exception " + ex.ToString());
            }
        }
    }
}
