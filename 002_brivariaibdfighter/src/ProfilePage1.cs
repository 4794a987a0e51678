/*
 * Lets the user pick a gender for the shared App.profile, starting from its stored value, and on
 * Next writes the chosen index back before opening ProfilePage2. The two constructor flags are
 * only kept here to be handed on to ProfilePage2. Errors in construction or the click handler are
 * sent to App.apc.PostException rather than thrown.
 */
using System;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using brivaria.ibdfighter.TxtResources;

namespace brivaria.ibdfighter
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage1 : ContentPage
    {
        bool m_bGoingFromLoginPage;
        bool m_bInitialProcess;
        public ProfilePage1(bool bGoingFromLoginPage, bool bInitialProcess)
        {
            try
            {
                m_bGoingFromLoginPage = bGoingFromLoginPage;
                m_bInitialProcess = bInitialProcess;

                InitializeComponent();

                // Adding order fixes the stored value: index 0 is man, index 1 is woman.
                GenderPicker.Items.Add(TxtResource.txt_man);
                GenderPicker.Items.Add(TxtResource.txt_woman);

                ButtonNext.Clicked += ButtonNext_Clicked;

                // Must come after the items are added, so the stored index points at an existing
                // entry.
                GenderPicker.SelectedIndex = App.profile.Gender;
                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (Exception ex)
            {
                App.apc.PostException("ProfilePage1::ProfilePage1:Exception " + ex.ToString());
            }
        }

        // Event handling

        async void ButtonNext_Clicked(Object sender, EventArgs e)
        {
            try
            {
                // Stores the picker index, which is -1 if nothing is selected.
                App.profile.Gender = GenderPicker.SelectedIndex;
                await App.apc.PushAsync(Navigation, new ProfilePage2(m_bGoingFromLoginPage, m_bInitialProcess));
            }
            catch (Exception ex)
            {
                App.apc.PostException("ProfilePage1::ButtonNext_Clicked:Exception " + ex.ToString());
            }
        }
    }
}
