/*
 * Shows a picker of treatments loaded from the local database and saves the chosen one into the
 * shared App.profile. The stored value is the picker index, so it only means something as long as
 * the database list keeps the same order. On Next, the profile is posted along with the record id
 * of the last stored profile, or Guid.Empty if there is none. The page then navigates according to
 * the login flag.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;

namespace brivaria.ibdfighter
{
    public partial class ProfilePage4 : ContentPage
    {
        private bool m_bGoingFromLoginPage;
        private bool m_bInitialProcess;
        private ObservableCollection<list_treatment> ListTreatment;

        public ProfilePage4(bool bGoingFromLoginPage, bool bInitialProcess)
        {
            try
            {
                m_bGoingFromLoginPage = bGoingFromLoginPage;
                m_bInitialProcess = bInitialProcess;

                InitializeComponent();

                // Items are added in list order, so picker index N refers to ListTreatment[N].
                ListTreatment = new ObservableCollection<list_treatment>(AppCore.Database.GetListTreatment());
                foreach(var treatment in ListTreatment)
                {
                    TreatmentPicker.Items.Add(treatment.getText());
                }
                // Preselects the earlier choice by position.
                TreatmentPicker.SelectedIndex = App.profile.Treatment;
                
                ButtonNext.Clicked += ButtonNext_Clicked;
                App.apc.GA_TrackScreen(this.ToString());
            }
            catch (System.Exception ex)
            {
                // The error is reported and swallowed, so a failure here still yields a partly
                // built page.
                App.apc.PostException("ProfilePage4::ProfilePage4:Exception " + ex.ToString());
            }
        }

        private void ButtonNext_Clicked(object sender, System.EventArgs e)
        {
            try
            {
                // Stores -1 when nothing is selected.
                App.profile.Treatment = TreatmentPicker.SelectedIndex;

                var lastprofile = AppCore.Database.GetLastUserProfile();
                var lastguid = System.Guid.Empty;

                if (lastprofile != null)
                {
                    lastguid = lastprofile.record_id;
                }

                App.apc.PostProfile(App.profile, lastguid);
                if (m_bGoingFromLoginPage)
                {
                    // Coming from login replaces the whole root page. Otherwise the current root
                    // is cast to MainPage and only its Detail is swapped.
                    App.Current.MainPage = new MainPage("0");
                }
                else
                {
                    ((MainPage)Application.Current.MainPage).Detail = new NavigationPage(new MainProfilePage(false))
                    {
                        BarBackgroundColor = Constants.BarBackgroundColor,
                        BarTextColor = Constants.BarTextColor
                    };
                }
            }
            catch (System.Exception ex)
            {
                App.apc.PostException("ProfilePage4::ButtonNext_Clicked:Exception " + ex.ToString());
            }
        }
    }
}
