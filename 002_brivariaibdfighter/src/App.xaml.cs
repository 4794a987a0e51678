/*
 * Sets up the Xamarin.Forms application. It builds the app-wide style dictionary, resolves
 * platform services through DependencyService, updates the persisted install context, initialises
 * the shared AppCore, and picks the first page by sign-in state. Profile, settings, context and
 * core are public static fields, so any code can reach the same instances through App. Order
 * matters: styles come first so every key exists before a page is built, and the credentials
 * service decides between the main page and the login page. The lifecycle overrides each send one
 * tracking event with a device description, and startup exceptions are reported through
 * AppCore.PostException rather than thrown.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using brivaria.ibdfighter.Helper;

namespace brivaria.ibdfighter
{
    /// <summary>
    /// The Application subclass for the app. All of its shared state lives in public static fields,
    /// so there is one copy per process no matter how many App instances are constructed.
    /// </summary>
    public class App : Application
    {
        /// <summary>
        /// Filled only on the signed-in path of the constructor, from the JSON of the last stored
        /// user_profile row. If there is no row or loading fails, it stays as the freshly
        /// constructed UserProfile.
        /// </summary>
        static public UserProfile profile = new UserProfile();
        /// <summary>
        /// Loaded only on the signed-in path; on the login path it keeps whatever state its
        /// constructor gives it.
        /// </summary>
        static public UserSettings settings = new UserSettings();
        /// <summary>
        /// Persisted install data. The constructor loads it, assigns an install id when none is
        /// stored, increments the launch count and saves it, all before AppCore is initialised.
        /// </summary>
        static public Helper.AppContext context = new Helper.AppContext();
        /// <summary>
        /// Shared core used for initialisation, database access through AppCore.Database, exception
        /// reporting and tracking events. The constructor initialises it only after the context has
        /// been saved.
        /// </summary>
        static public AppCore apc = new AppCore();
        /// <summary>
        /// Resolved in the constructor and left null when no platform registers an
        /// ICredentialsService. Its UserGuid decides between the main page and the login page, and
        /// each lifecycle override reads it again.
        /// </summary>
        public static ICredentialsService storeService;
        /// <summary>
        /// May stay null when no platform implementation is registered; the lifecycle overrides
        /// test for that and report the device as "unknown".
        /// </summary>
        public static IPlatformInfo platformInfo;

        /// <summary>
        /// Startup runs in this order: styles, platform services, context and launch counter, core,
        /// and finally either the signed-in main page or the login page.
        /// </summary>
        public App(string launchmode)
        {
            // Every startup step sits in this try, so an exception at any step skips all later
            // steps, including the MainPage assignment, and ends in the PostException call at the
            // bottom.
            try
            {
                // Runs first so that Resources already holds every style key before MainPage or
                // MainLoginPage is constructed at the end of this method.
                InitializeStyles();

                // DependencyService.Get returns null when nothing is registered for the interface;
                // a null platformInfo is tolerated later by the lifecycle overrides.
                platformInfo = DependencyService.Get<IPlatformInfo>();
                storeService = DependencyService.Get<ICredentialsService>();

                // Without a credentials service the constructor stops here: the context is neither
                // loaded nor counted, AppCore is not initialised, and MainPage is never assigned.
                if (storeService == null)
                {
                    return;
                }

                // Loads the persisted values into the shared context before any of them is read or
                // changed below.
                context.Load();
                // Guid.Empty means no install id has been stored yet, so a new one is generated
                // only on that first run. Once saved, later launches load it and keep the same id.
                if (context.InstallGuid == Guid.Empty)
                    context.InstallGuid = Guid.NewGuid();
                // Counts each construction of App that gets past the credentials check; for
                // example, a stored count of 4 is saved as 5.
                context.LaunchCount++;
                // Persists the new id and count so that they are already stored when
                // apc.Initialize runs next.
                context.Save();

                // The AppCore must be initialised after context.Load, whose stored values would
                // otherwise overwrite the version check's answer and the install id and launch count
                // it sends, and before AppCore.Database is read below.
                apc.Initialize();

                // A null or empty UserGuid is treated as signed out and leads to the login page.
                // Any other value, even one that matches no stored profile, takes the signed-in
                // path.
                if (storeService.UserGuid != null && storeService.UserGuid != "")
                {
                    // Profile loading has its own try, so a failure here is reported but does not
                    // stop settings from loading or the main page from being shown.
                    try
                    {
                        // Reads AppCore.Database, which depends on the apc.Initialize call above
                        // having run first.
                        user_profile UP = AppCore.Database.GetLastUserProfile();
                        // With no stored profile row, the static profile keeps its default state
                        // and startup continues.
                        if (UP != null)
                        {
                            profile.Load(UP.json);

                        }
                    }
                    catch (Exception ex)
                    {
                        // The "App::Profile process" prefix separates this failure from the outer
                        // handler's reports, which start with "App ".
                        apc.PostException("App::Profile process " + ex.ToString());
                    }

                    // Runs for every signed-in start, after the profile step and whether or not
                    // that step succeeded.
                    settings.Load();
                    // launchmode is passed to MainPage unchanged; this is the only path that uses
                    // it.
                    MainPage = new MainPage(launchmode);

                }
                else
                {
                    // The login page is wrapped in a NavigationPage so it gets a navigation bar
                    // coloured from Constants. launchmode is ignored on this path.
                    MainPage = new NavigationPage(new MainLoginPage())
                    {
                        BarBackgroundColor = Constants.BarBackgroundColor,
                        BarTextColor = Constants.BarTextColor
                    };
                }
                
            }
            catch (Exception ex)
            {
                // Reports any startup failure as "App " followed by the full exception text,
                // including its stack trace, instead of letting the constructor throw.
                apc.PostException("App " + ex.ToString());
            }
        }





        /// <summary>
        /// Sends a tracking event named "OnStart" for the current UserGuid. This relies on
        /// storeService having been resolved in the constructor, because it is read here without a
        /// null check.
        /// </summary>
        protected override void OnStart()
        {
            // The device text is model + " (ver: " + version + ")". For example, model M and
            // version V give "M (ver: V)", and a null platformInfo gives "unknown". The last two
            // arguments are always an empty string and 0.
            apc.GA_TrackEvent(storeService.UserGuid,"OnStart", (platformInfo != null ? (platformInfo.GetModel() + " (ver: " + platformInfo.GetVersion()) + ")" : "unknown"), "", 0);

        }

        /// <summary>
        /// Same event shape as OnStart, with the event name "OnSleep" and the same reliance on
        /// storeService being set.
        /// </summary>
        protected override void OnSleep()
        {
            // Builds the same device description as OnStart, so the events can be compared per
            // device.
            apc.GA_TrackEvent(storeService.UserGuid, "OnSleep", (platformInfo != null ? (platformInfo.GetModel() + " (ver: " + platformInfo.GetVersion()) + ")" : "unknown"), "", 0);
        }

        /// <summary>
        /// Same event shape again, named "OnResume"; the UserGuid is read at call time, so it
        /// reflects any sign-in that happened since startup.
        /// </summary>
        protected override void OnResume()
        {
            apc.GA_TrackEvent(storeService.UserGuid, "OnResume", (platformInfo != null ? (platformInfo.GetModel() + " (ver: " + platformInfo.GetVersion()) + ")" : "unknown"), "", 0);
        }

        /// <summary>
        /// Builds the whole app-level style set in code. Each style is added under a string key, so
        /// it is explicit: a control gets it only by referring to that key, and nothing is applied
        /// to a type automatically. The constructor calls this first.
        /// </summary>
        public void InitializeStyles()
        {

            // Replaces Resources with a new, empty dictionary, so anything assigned to the
            // application's resources before this call is dropped. It also means a second call
            // rebuilds from scratch instead of failing on keys that already exist.
            Resources = new ResourceDictionary();

            // Each colour is parsed from a six-digit hex string with no alpha part, so all are
            // fully opaque. Several names share a value, such as whiteColor and white2Color, or
            // textColor and grey2Color; editing one does not change its twin.
            Color whiteColor = Color.FromHex("FFFFFF");
            Color textColor = Color.FromHex("666666");
            // Used only by labelSecondaryParagraphStyle, which is how that style differs from
            // labelParagraphStyle.
            Color lightTextColor = Color.FromHex("8B8B8B");
            // The most reused colour: the base button, the plus label, the active step, error and
            // title blocks, the base record line, lastRecordColorIcon and loginIntroBackground all
            // use it.
            Color orangeColor = Color.FromHex("FA6A2F");
            Color borderColor = Color.FromHex("555555");
            Color facebookColor = Color.FromHex("3B5999");
            Color googleColor = Color.FromHex("DD4B39");
            Color subscriptionColor = Color.FromHex("72B430");
            Color greyColor = Color.FromHex("F5F5F5");
            Color white2Color = Color.FromHex("FFFFFF");
            Color grey2Color = Color.FromHex("666666");
            // Has the same hex value as springWoodColor, so borderStyle and horizontalLineStyle
            // currently render alike even though they use different variables.
            Color sandLightColor = Color.FromHex("E4E4E4");
            Color grey1Color = Color.FromHex("F2F2F4");
            Color grey3Color = Color.FromHex("F7F7F7");
            // Color is a struct, so this is a copy of grey1Color's value. recordHeaderStyle uses
            // it, and later edits to grey1Color do not affect it.
            Color grey1Color2 = grey1Color;
            Color cerealColor = Color.FromHex("82BA18");
            // Used only by lastRecordLineBackground.
            Color applicationBackgroundColor = Color.FromHex("E5E5E5");
            // Shared background of entryStyle, searchBarStyle, pickerStyle and
            // horizontalLineStyle.
            Color springWoodColor = Color.FromHex("E4E4E4");
            // From here to steelColor, each colour belongs to exactly one of the record line
            // styles built on recordHorizontalLineStyle.
            Color seafoamColor = Color.FromHex("35B5C2");
            Color mountainMeadowColor = Color.FromHex("00B491");
            Color feijoaColor = Color.FromHex("8BC34A");
            Color saffronColor = Color.FromHex("FFBC3D");
            Color grapefruitColor = Color.FromHex("FF9800");
            Color macaroniColor = Color.FromHex("FF7043");
            Color cranberryColor = Color.FromHex("ED7274");
            Color azureRadianceColor = Color.FromHex("2196F3");
            Color amethystColor = Color.FromHex("976AC5");
            Color slateBlueColor = Color.FromHex("7876DB");
            Color woodColor = Color.FromHex("8D6E63");
            Color steelColor = Color.FromHex("757575");

            // A five-step palette read by index: scale1Style through scale5Style use indices 0 to
            // 4. A sixth scale style would need a sixth entry here, or colorArr[5] throws
            // IndexOutOfRangeException, which the constructor's catch reports while skipping the
            // rest of startup.
            Color[] colorArr = {
                Color.FromHex("90F272"),
                Color.FromHex("B2EA6B"),
                Color.FromHex("E4DF61"),
                Color.FromHex("E6B956"),
                Color.FromHex("E86E42"),
            };

            // Second five-step palette with the same index mapping, feeding scale1Style2 through
            // scale5Style2.
            Color[] colorArr2 = {
                Color.FromHex("F8D3D3"),
                Color.FromHex("E8A1A1"),
                Color.FromHex("DA7373"),
                Color.FromHex("CC4848"),
                Color.FromHex("BC1616"),

            };



            // maxFontSize, 20, is used only by labelHPTitleStyle, and middleFontSize, 13, only by
            // labelToasterStyle.
            int maxFontSize = 20;
            int middleFontSize = 13;
            // normalFontSize, 11, is the size of buttons, entries, search bars and most labels.
            // secondaryFontSize holds the same 11, but only labelParagraphStyle and the styles
            // based on it use it.
            int normalFontSize = 11;
            int secondaryFontSize = 11;
            // Despite its name, smalllFontSize is 15, larger than the normal 11. Only
            // labelAmountRecordStyle uses it.
            int smalllFontSize = 15;

            // Set only on buttonStyle and therefore inherited by all four button styles based on
            // it.
            int CornerRadius = 5;

            // The only style targeting Page: a plain white background.
            Style pageStyle = new Style(typeof(Page))
            {
                Setters = {
                    new Setter { Property = Page.BackgroundColorProperty, Value = whiteColor },
                }
            };
            // Keys are unique within the dictionary, and adding an existing key throws. Inside the
            // constructor, that exception would abort all later startup steps.
            Resources.Add("pageStyle", pageStyle);

            // Uses grey1Color2, which has the same value as the grey1Color used by
            // recordColor1Style and scaleColor1Style.
            Style recordHeaderStyle = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter { Property = StackLayout.BackgroundColorProperty, Value = grey1Color2 },
                }
            };
            Resources.Add("recordHeaderStyle", recordHeaderStyle);


            // Base button: white bold text at size 11 on orange, with corner radius 5. Four other
            // button styles derive from it through BasedOn.
            Style buttonStyle = new Style(typeof(Button))
            {
                Setters = {

                    new Setter {
                        Property = Button.TextColorProperty,
                        Value = white2Color
                    },
                    new Setter {
                        Property = Button.BackgroundColorProperty,
                        Value = orangeColor
                    },

                    new Setter {
                        Property = Button.FontSizeProperty,
                        Value = normalFontSize
                    },

                    new Setter {
                        Property = Button.CornerRadiusProperty,
                        Value = CornerRadius
                        },

                    new Setter {
                        Property = Button.FontAttributesProperty,
                        Value = FontAttributes.Bold
                        }
                 
                }
            };
            // Registered before the derived button styles, although BasedOn links them through the
            // Style object rather than the key.
            Resources.Add("buttonStyle", buttonStyle);

            // BasedOn keeps all five setters of buttonStyle and replaces only the background. For
            // example, text stays white, bold and size 11, and the corner radius stays 5.
            Style buttonStyleFacebook = new Style(typeof(Button))
            {
                BasedOn = buttonStyle,
                Setters = {
                    new Setter {
                        Property = Button.BackgroundColorProperty,
                        Value = facebookColor
                    }
                }
            };
            Resources.Add("buttonStyleFacebook", buttonStyleFacebook);

            // Same pattern with googleColor; only the background differs from buttonStyle.
            Style buttonStyleGoogle= new Style(typeof(Button))
            {
                BasedOn = buttonStyle,
                Setters = {
                    new Setter {
                        Property = Button.BackgroundColorProperty,
                        Value = googleColor
                    }
                }
            };
            Resources.Add("buttonStyleGoogle", buttonStyleGoogle);

            // Same pattern with subscriptionColor.
            Style buttonStyleSubscribe = new Style(typeof(Button))
            {
                BasedOn = buttonStyle,
                Setters = {
                    new Setter {
                        Property = Button.BackgroundColorProperty,
                        Value = subscriptionColor
                    }
                }
            };
            Resources.Add("buttonStyleSubscribe", buttonStyleSubscribe);

            // The only button style that also changes the text colour: grey2Color text on
            // greyColor. Size, weight and corner radius still come from buttonStyle.
            Style buttonStyleLater = new Style(typeof(Button))
            {
                BasedOn = buttonStyle,
                Setters = {
                    new Setter {
                        Property = Button.TextColorProperty,
                        Value = grey2Color
                    },
                    new Setter {
                        Property = Button.BackgroundColorProperty,
                        Value = greyColor
                    }
                }
            };
            Resources.Add("buttonStyleLater", buttonStyleLater);


            // The largest label style: size 20, bold, in textColor.
            Style labelHPTitleStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter {
                        Property = Label.TextColorProperty,
                        Value = textColor
                    },
                    new Setter {
                        Property = Label.FontSizeProperty,
                        Value = maxFontSize
                    },
                    new Setter {
                        Property = Label.FontAttributesProperty,
                        Value = FontAttributes.Bold
                    }
                }
            };
            Resources.Add("labelHPTitleStyle", labelHPTitleStyle);

            // Regular 11 in textColor. labelHamburgerTitleStyle and labelLinkStyle derive from it,
            // so changes here reach both.
            Style labelTitleStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter {
                        Property = Label.TextColorProperty,
                        Value = textColor
                    },
                    new Setter {
                        Property = Label.FontSizeProperty,
                        Value = normalFontSize
                    },
                    new Setter {
                        Property = Label.FontAttributesProperty,
                        Value = FontAttributes.None
                    }                    
                }
            };
            Resources.Add("labelTitleStyle", labelTitleStyle);

            // Inherits size 11 and no attributes from labelTitleStyle, and switches the text to
            // white.
            Style labelHamburgerTitleStyle = new Style(typeof(Label))
            {
                BasedOn = labelTitleStyle,
                Setters = {
                    new Setter {
                        Property = Label.TextColorProperty,
                        Value = whiteColor
                    }
                }
            };
            Resources.Add("labelHamburgerTitleStyle", labelHamburgerTitleStyle);




            // Base for labelSecondaryParagraphStyle, labelAmountRecordStyle, labelMainLinkStyle
            // and labelErrorParagraphStyle, so an edit here changes all four.
            Style labelParagraphStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter {
                        Property = Label.TextColorProperty,
                        Value = textColor
                    },
                    new Setter {
                        Property = Label.FontSizeProperty,
                        Value = secondaryFontSize
                    },
                    new Setter {
                        Property = Label.FontAttributesProperty,
                        Value = FontAttributes.None
                    }
                }
            };
            Resources.Add("labelParagraphStyle", labelParagraphStyle);

            // Same as labelParagraphStyle except that the text is lightTextColor instead of
            // textColor.
            Style labelSecondaryParagraphStyle = new Style(typeof(Label))
            {
                BasedOn = labelParagraphStyle,
                Setters = {
                    new Setter {
                        Property = Label.TextColorProperty,
                        Value = lightTextColor
                    }
                }
            };
            Resources.Add("labelSecondaryParagraphStyle", labelSecondaryParagraphStyle);

            // Traced through: textColor and no attributes come from labelParagraphStyle, and its
            // own FontSize setter overrides the inherited 11, so the result is size 15.
            Style labelAmountRecordStyle = new Style(typeof(Label))
            {
                BasedOn = labelParagraphStyle,
                Setters = {
                    new Setter {
                        Property = Label.FontSizeProperty,
                        Value = smalllFontSize
                    }
                }
            };

            Resources.Add("labelAmountRecordStyle", labelAmountRecordStyle);


            // Bold 11 in textColor. labelRecordStyle is based on it.
            Style labelTitleInputStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter {
                        Property = Label.TextColorProperty,
                        Value = textColor
                    },
                    new Setter {
                        Property = Label.FontSizeProperty,
                        Value = normalFontSize
                    },
                    new Setter {
                        Property = Label.FontAttributesProperty,
                        Value = FontAttributes.Bold
                    }
                }
            };
            Resources.Add("labelTitleInputStyle", labelTitleInputStyle);


            // Has no setters of its own, so it currently renders exactly like labelParagraphStyle.
            // A setter added here would affect only controls that use this key.
            Style labelMainLinkStyle = new Style(typeof(Label))
            {
                BasedOn = labelParagraphStyle
            };
            Resources.Add("labelMainLinkStyle", labelMainLinkStyle);


            // Also has no setters, so it matches labelTitleStyle until one is added.
            Style labelLinkStyle = new Style(typeof(Label))
            {
                BasedOn = labelTitleStyle
            };
            Resources.Add("labelLinkStyle", labelLinkStyle);



            // Inherits size 11 and no attributes from labelParagraphStyle, with white text.
            Style labelErrorParagraphStyle = new Style(typeof(Label))
            {
                BasedOn = labelParagraphStyle,
                Setters = {
                    new Setter {
                        Property = Label.TextColorProperty,
                        Value = whiteColor
                    }
                }
            };
            Resources.Add("labelErrorParagraphStyle", labelErrorParagraphStyle);

            // A setter-less alias of labelTitleInputStyle: bold 11 in textColor.
            Style labelRecordStyle = new Style(typeof(Label))
            {
                BasedOn = labelTitleInputStyle
            };
            Resources.Add("labelRecordStyle", labelRecordStyle);

            // Sets no FontSize, so a label using it keeps its default size while getting bold
            // white text on orange.
            Style labelPlusStyle = new Style(typeof(Label))
            {
                Setters = {
                    new Setter {
                        Property = Label.FontAttributesProperty,
                        Value = FontAttributes.Bold
                    },

                    new Setter {
                        Property = Label.BackgroundColorProperty,
                        Value = orangeColor
                    },

                    new Setter {
                        Property = Label.TextColorProperty,
                        Value = whiteColor
                    }
                }
            };
            Resources.Add("labelPlusStyle", labelPlusStyle);


            // Sets only the text colour; size and attributes stay at the label defaults.
            Style labelToasterCloseStyle = new Style(typeof(Label))
            {
                Setters = {

                    new Setter {
                        Property = Label.TextColorProperty,
                        Value = whiteColor
                    }
                }
            };
            Resources.Add("labelToasterCloseStyle", labelToasterCloseStyle);

            // White text at size 13, with no FontAttributes setter, so the weight is the label
            // default.
            Style labelToasterStyle = new Style(typeof(Label))
            {
                Setters = {
                    
                    new Setter {
                        Property = Label.FontSizeProperty,
                        Value = middleFontSize
                    },

                    new Setter {
                        Property = Label.TextColorProperty,
                        Value = whiteColor
                    }
                }
            };
            Resources.Add("labelToasterStyle", labelToasterStyle);

            // textColor at size 11, regular, on springWoodColor.
            Style entryStyle = new Style(typeof(Entry))
            {
                Setters = {
                    new Setter {
                        Property = Entry.TextColorProperty,
                        Value = textColor
                    },
                    new Setter {
                        Property = Entry.BackgroundColorProperty,
                        Value = springWoodColor
                    },
                    new Setter {
                        Property = Entry.FontSizeProperty,
                        Value = normalFontSize
                    },
                    new Setter {
                        Property = Entry.FontAttributesProperty,
                        Value = FontAttributes.None
                    }
                }
            };
            Resources.Add("entryStyle", entryStyle);


            // Repeats entryStyle's values for SearchBar. A style applies only to its TargetType or
            // types derived from it, and SearchBar does not derive from Entry.
            Style searchBarStyle = new Style(typeof(SearchBar))
            {
                Setters = {
                    new Setter {
                        Property = SearchBar.TextColorProperty,
                        Value = textColor
                    },
                    new Setter {
                        Property = SearchBar.BackgroundColorProperty,
                        Value = springWoodColor
                    },
                    new Setter {
                        Property = SearchBar.FontSizeProperty,
                        Value = normalFontSize
                    },
                    new Setter {
                        Property = SearchBar.FontAttributesProperty,
                        Value = FontAttributes.None
                    }

                }
            };
            Resources.Add("searchBarStyle", searchBarStyle);

            // Sets only the background, so the picker's text colour and size stay at their
            // defaults.
            Style pickerStyle = new Style(typeof(Picker))
            {
                Setters = {
                    new Setter {
                        Property = Picker.BackgroundColorProperty,
                        Value = springWoodColor
                    }
                }
            };
            Resources.Add("pickerStyle", pickerStyle);



            // A 1-unit-high rule in springWoodColor; width comes from the layout.
            Style horizontalLineStyle = new Style(typeof(BoxView))
            {
                Setters = {
                    new Setter {
                        Property = BoxView.HeightRequestProperty,
                        Value = 1
                    },
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = springWoodColor
                    }
                }
            };
            Resources.Add("horizontalLineStyle", horizontalLineStyle);

            // Same shape as horizontalLineStyle but in sandLightColor, which currently has the
            // same value.
            Style borderStyle = new Style(typeof(BoxView))
            {
                Setters = {
                    new Setter {
                        Property = BoxView.HeightRequestProperty,
                        Value = 1
                    },
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = sandLightColor
                    }
                }
            };
            Resources.Add("borderStyle", borderStyle);

            // The -7 top margin pulls this 1-unit textColor line up into the space of the element
            // above it, so it sits right under that element's text.
            Style horizontalUnderlineStyle = new Style(typeof(BoxView))
            {
                Setters = {
                    new Setter {
                        Property = BoxView.HeightRequestProperty,
                        Value = 1
                    },
                    new Setter {
                        Property = BoxView.MarginProperty,
                        Value = new Thickness(0, -7, 0, 0)
                    },
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = textColor
                    }
                }
            };
            Resources.Add("horizontalUnderlineStyle", horizontalUnderlineStyle);

            // A 10 by 29 orange block. nonActiveStepStyle takes its size from here.
            Style activeStepStyle = new Style(typeof(BoxView))
            {
                Setters = {
                    new Setter {
                        Property = BoxView.HeightRequestProperty,
                        Value = 10
                    },
                    new Setter {
                        Property = BoxView.WidthRequestProperty,
                        Value = 29
                    },
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = orangeColor
                    }
                }
            };
            Resources.Add("activeStepStyle", activeStepStyle);

            // Inherits the 10 by 29 size from activeStepStyle and changes only the colour to
            // sandLightColor, so the two step states always match in size.
            Style nonActiveStepStyle = new Style(typeof(BoxView))
            {
                BasedOn = activeStepStyle,
                Setters = {
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = sandLightColor
                    }
                }
            };
            Resources.Add("nonActiveStepStyle", nonActiveStepStyle);


            // BoxView.BackgroundColorProperty and StackLayout.BackgroundColorProperty both refer
            // to the same inherited VisualElement property, so this setter still applies to the
            // StackLayout target.
            Style errorMsgStyle = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = orangeColor
                    }
                }
            };
            Resources.Add("errorMsgStyle", errorMsgStyle);

            // Same shape as errorMsgStyle, with cerealColor instead of orange.
            Style confirmMsgStyle = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = cerealColor
                    }
                }
            };
            Resources.Add("confirmMsgStyle", confirmMsgStyle);

            // recordColor1Style and recordColor2Style differ only in colour: grey1Color here,
            // grey3Color in the next one.
            Style recordColor1Style = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = grey1Color
                    }
                }
            };
            Resources.Add("recordColor1Style", recordColor1Style);


            Style recordColor2Style = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = grey3Color
                    }
                }
            };
            Resources.Add("recordColor2Style", recordColor2Style);

            // A plain orange StackLayout background, like loginIntroBackground and
            // lastRecordColorIcon.
            Style hamburgerPageTitleBlock = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = orangeColor
                    }
                }
            };
            Resources.Add("hamburgerPageTitleBlock", hamburgerPageTitleBlock);

            // Not based on recordHorizontalLineStyle. It repeats the 3 by 20, start-aligned shape
            // in borderColor, so size or alignment changes to that style do not reach this one.
            Style recordHorizontalLineStyleDisabled = new Style(typeof(BoxView))
            {
                Setters = {
                    new Setter {
                        Property = BoxView.HeightRequestProperty,
                        Value = 3
                    },
                    new Setter {
                        Property = BoxView.WidthRequestProperty,
                        Value = 20
                    },
                    new Setter {
                        Property = BoxView.HorizontalOptionsProperty,
                        Value = LayoutOptions.Start
                    },
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = borderColor
                    }
                }
            };
            Resources.Add("recordHorizontalLineStyleDisabled", recordHorizontalLineStyleDisabled);


            // A 3 by 20 orange bar aligned to the start. The twelve category styles that follow,
            // through recordRelaxHorizontalLineStyle, all derive from it.
            Style recordHorizontalLineStyle = new Style(typeof(BoxView))
            {
                Setters = {
                    new Setter {
                        Property = BoxView.HeightRequestProperty,
                        Value = 3
                    },
                    new Setter {
                        Property = BoxView.WidthRequestProperty,
                        Value = 20
                    },
                    new Setter {
                        Property = BoxView.HorizontalOptionsProperty,
                        Value = LayoutOptions.Start
                    },
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = orangeColor
                    }
                }
            };
            Resources.Add("recordHorizontalLineStyle", recordHorizontalLineStyle);


            // Traced through: height 3, width 20 and start alignment come from
            // recordHorizontalLineStyle, and only the orange is replaced by seafoamColor.
            Style recordToiletHorizontalLineStyle = new Style(typeof(BoxView))
            {
                BasedOn = recordHorizontalLineStyle,
                Setters = {
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = seafoamColor
                    }
                }
            };
            Resources.Add("recordToiletHorizontalLineStyle", recordToiletHorizontalLineStyle);


            // Same derivation, with mountainMeadowColor.
            Style recordStressHorizontalLineStyle = new Style(typeof(BoxView))
            {
                BasedOn = recordHorizontalLineStyle,
                Setters = {
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = mountainMeadowColor
                    }
                }
            };
            Resources.Add("recordStressHorizontalLineStyle", recordStressHorizontalLineStyle);


            // Same derivation, with feijoaColor.
            Style recordSymptomHorizontalLineStyle = new Style(typeof(BoxView))
            {
                BasedOn = recordHorizontalLineStyle,
                Setters = {
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = feijoaColor
                    }
                }
            };
            Resources.Add("recordSymptomHorizontalLineStyle", recordSymptomHorizontalLineStyle);

            // Same derivation, with saffronColor.
            Style recordMedicamentsHorizontalLineStyle = new Style(typeof(BoxView))
            {
                BasedOn = recordHorizontalLineStyle,
                Setters = {
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = saffronColor
                    }
                }
            };
            Resources.Add("recordMedicamentsHorizontalLineStyle", recordMedicamentsHorizontalLineStyle);

            // Same derivation, with grapefruitColor.
            Style recordFoodHorizontalLineStyle = new Style(typeof(BoxView))
            {
                BasedOn = recordHorizontalLineStyle,
                Setters = {
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = grapefruitColor
                    }
                }
            };
            Resources.Add("recordFoodHorizontalLineStyle", recordFoodHorizontalLineStyle);

            // Same derivation, with macaroniColor.
            Style recordDrinkHorizontalLineStyle = new Style(typeof(BoxView))
            {
                BasedOn = recordHorizontalLineStyle,
                Setters = {
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = macaroniColor
                    }
                }
            };
            Resources.Add("recordDrinkHorizontalLineStyle", recordDrinkHorizontalLineStyle);

            // Same derivation, with cranberryColor.
            Style recordCigaretteHorizontalLineStyle = new Style(typeof(BoxView))
            {
                BasedOn = recordHorizontalLineStyle,
                Setters = {
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = cranberryColor
                    }
                }
            };
            Resources.Add("recordCigaretteHorizontalLineStyle", recordCigaretteHorizontalLineStyle);

            // Same derivation, with azureRadianceColor.
            Style recordSleepHorizontalLineStyle = new Style(typeof(BoxView))
            {
                BasedOn = recordHorizontalLineStyle,
                Setters = {
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = azureRadianceColor
                    }
                }
            };
            Resources.Add("recordSleepHorizontalLineStyle", recordSleepHorizontalLineStyle);

            // Same derivation, with amethystColor.
            Style recordSportHorizontalLineStyle = new Style(typeof(BoxView))
            {
                BasedOn = recordHorizontalLineStyle,
                Setters = {
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = amethystColor
                    }
                }
            };
            Resources.Add("recordSportHorizontalLineStyle", recordSportHorizontalLineStyle);


            // Same derivation, with slateBlueColor.
            Style recordWeightHorizontalLineStyle = new Style(typeof(BoxView))
            {
                BasedOn = recordHorizontalLineStyle,
                Setters = {
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = slateBlueColor
                    }
                }
            };
            Resources.Add("recordWeightHorizontalLineStyle", recordWeightHorizontalLineStyle);


            // Same derivation, with woodColor.
            Style recordMoodHorizontalLineStyle = new Style(typeof(BoxView))
            {
                BasedOn = recordHorizontalLineStyle,
                Setters = {
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = woodColor
                    }
                }
            };
            Resources.Add("recordMoodHorizontalLineStyle", recordMoodHorizontalLineStyle);


            // The last derived record line, in steelColor; it still follows any size change made
            // to recordHorizontalLineStyle.
            Style recordRelaxHorizontalLineStyle = new Style(typeof(BoxView))
            {
                BasedOn = recordHorizontalLineStyle,
                Setters = {
                    new Setter {
                        Property = BoxView.BackgroundColorProperty,
                        Value = steelColor
                    }
                }
            };
            Resources.Add("recordRelaxHorizontalLineStyle", recordRelaxHorizontalLineStyle);


            // Three lastRecord styles follow: orange for the icon, grey3Color for the background,
            // and applicationBackgroundColor for the line.
            Style lastRecordColorIcon = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = orangeColor
                    }
                }
            };
            Resources.Add("lastRecordColorIcon", lastRecordColorIcon);
            Style lastRecordColorBackground = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = grey3Color
                    }
                }
            };
            Resources.Add("lastRecordColorBackground", lastRecordColorBackground);
            Style lastRecordLineBackground = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = applicationBackgroundColor
                    }
                }
            };
            Resources.Add("lastRecordLineBackground", lastRecordLineBackground);

           // An orange StackLayout background, identical in value to hamburgerPageTitleBlock and
           // lastRecordColorIcon.
           Style loginIntroBackground = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = orangeColor
                    }
                }
            };
            Resources.Add("loginIntroBackground", loginIntroBackground);

            // Same colours as recordColor1Style and recordColor2Style, registered under separate
            // keys.
            Style scaleColor1Style = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = grey1Color
                    }
                }
            };
            Resources.Add("scaleColor1Style", scaleColor1Style);


            Style scaleColor2Style = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = grey3Color
                    }
                }
            };
            Resources.Add("scaleColor2Style", scaleColor2Style);

            // scaleNStyle reads colorArr[N - 1], so scale1Style takes the first entry of the
            // five-step palette.
            Style scale1Style = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = colorArr[0]
                    }
                }
            };
            Resources.Add("scale1Style", scale1Style);


            // Second entry of colorArr.
            Style scale2Style = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = colorArr[1]
                    }
                }
            };
            Resources.Add("scale2Style", scale2Style);
            // Third entry of colorArr, the middle of the palette.
            Style scale3Style = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = colorArr[2]
                    }
                }
            };
            Resources.Add("scale3Style", scale3Style);

            // Fourth entry of colorArr.
            Style scale4Style = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = colorArr[3]
                    }
                }
            };
            Resources.Add("scale4Style", scale4Style);

            // colorArr[4] is the last valid index of the five-entry array.
            Style scale5Style = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = colorArr[4]
                    }
                }
            };
            Resources.Add("scale5Style", scale5Style);

            // The Style2 series repeats the same mapping over colorArr2: scaleNStyle2 reads
            // colorArr2[N - 1].
            Style scale1Style2 = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = colorArr2[0]
                    }
                }
            };
            Resources.Add("scale1Style2", scale1Style2);


            // Second entry of colorArr2.
            Style scale2Style2 = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = colorArr2[1]
                    }
                }
            };
            Resources.Add("scale2Style2", scale2Style2);
            // Third entry of colorArr2.
            Style scale3Style2 = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = colorArr2[2]
                    }
                }
            };
            Resources.Add("scale3Style2", scale3Style2);

            // Fourth entry of colorArr2.
            Style scale4Style2 = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = colorArr2[3]
                    }
                }
            };
            Resources.Add("scale4Style2", scale4Style2);

            // colorArr2[4], the last entry, and the last style added. After this, Resources holds
            // every key the pages can look up.
            Style scale5Style2 = new Style(typeof(StackLayout))
            {
                Setters = {
                    new Setter {
                        Property = StackLayout.BackgroundColorProperty,
                        Value = colorArr2[4]
                    }
                }
            };
            Resources.Add("scale5Style2", scale5Style2);

        }
    }
}
