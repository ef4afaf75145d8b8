using System;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Activation;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.Storage;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;

// Pro informace o šabloně položky Prázdná aplikace viz https://go.microsoft.com/fwlink/?LinkId=234227

namespace DPTerminal
{
    /// <summary>
    /// Poskytuje chování specifické pro aplikaci a doplňuje výchozí třídu aplikace.
    /// </summary>
    public partial class App : Application
    {
        public static MainPage MainPage { get; private set; }


        /// <summary>
        /// Inicializuje objekt aplikace typu singleton.
        /// </summary>
        public App()
        {
            this.InitializeComponent();
            this.Suspending += OnSuspending;
        }

        /// <summary>
        /// Vyvolá se, když aplikace normálně spuštěna koncovým uživatelem. Jiné vstupní body
        /// se použijí, když se aplikace spustí za jinými účely, jako je například otevření
        /// konkrétního souboru.
        /// </summary>
        /// <param name="e">Podrobnosti o žádosti o spuštění a procesu.</param>
        protected override void OnLaunched(LaunchActivatedEventArgs e)
        {
            Frame rootFrame = Window.Current.Content as Frame;

            // Neopakovat inicializaci aplikace, pokud už okno obsahuje rámec
            if (rootFrame == null)
            {
                // Vytvoření rámce, který bude fungovat jako kontext navigace
                rootFrame = new Frame();

                // Subscribed before the frame goes into the window, so a failure on the very first
                // navigation to LoginPage already reaches OnNavigationFailed.
                rootFrame.NavigationFailed += OnNavigationFailed;

                // Umístění rámce do aktuálního okna
                Window.Current.Content = rootFrame;
            }

            // On prelaunch the system starts the app in the background, so no page is shown and
            // the window is not activated until a real user launch comes through here.
            if (e.PrelaunchActivated == false)
            {
                // A frame that already shows a page keeps it on a repeated launch instead of
                // navigating to LoginPage again.
                if (rootFrame.Content == null)
                {
                    // Pokud není zásobník navigace obnoven, přejděte na první stránku a
                    // nakonfigurujte ji tak, že předáte požadované informace do parametru
                    rootFrame.Navigate(typeof(DPTerminal.LoginPage), e.Arguments);                  
                }
                // Zajištění, že je aktuální okno aktivní
                Window.Current.Activate();
            }
        }


        /// <summary>
        /// Vyvolá se v případě selhání navigace k určité stránce.
        /// </summary>
        /// <param name="sender">Rámec, k jehož navigaci došlo s chybou.</param>
        /// <param name="e">Podrobnosti o chybě navigace.</param>
        void OnNavigationFailed(object sender, NavigationFailedEventArgs e)
        {
            // Any failed navigation becomes an unhandled exception rather than leaving an empty
            // frame on screen.
            throw new Exception("Failed to load Page " + e.SourcePageType.FullName);
        }

        /// <summary>
        /// Vyvolá se při pozastavení provádění aplikace. Stav aplikace je uložen
        /// aniž by bylo známo, zda bude aplikace ukončena nebo obnovena s obsahem
        /// paměti stále neporušen.
        /// </summary>
        /// <param name="sender">Zdroj žádosti o pozastavení.</param>
        /// <param name="e">Podrobnosti o žádosti o pozastavení.</param>
        private void OnSuspending(object sender, SuspendingEventArgs e)
        {
            // The deferral is completed at once, so suspension may go ahead as soon as this
            // handler returns; any state saving has to sit between these two lines.
            var deferral = e.SuspendingOperation.GetDeferral();
            deferral.Complete();
        }
    }
}
