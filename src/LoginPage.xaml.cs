/*
 * Runs the terminal's login screen: on each navigation here, Initialization starts a one-second
 * clock, finds or creates this terminal's database record by its IPv4 address, and prepares the
 * card reader, the fingerprint path or both according to the terminal's mode. An inserted card is
 * matched to an employee by the card's GUID. If that employee has a stored admin key, the card
 * must pass a 3DES challenge-response and a PIN step. If not, the employee is logged in and the
 * card is provisioned with a new key and GUID. Login navigates to MainPage with the Employee as
 * the navigation parameter, and debug handlers can stand in for the card or fingerprint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Windows.Devices.Enumeration;
using Windows.Devices.SmartCards;
using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage;
using Windows.Storage.Pickers;
using Windows.Storage.Streams;
using Windows.System.Threading;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media.Imaging;
using Windows.UI.Xaml.Navigation;
using DPTerminal.AttendanceSystemBase;
using System.IO;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using SourceAFIS.Simple;

namespace DPTerminal
{
    public sealed partial class LoginPage : Page
    {
        /// <summary>
        /// Shared by initialization and the card events: CARD_ERROR set by InitSmartCardReaderAsync
        /// stops the mode setup from switching to AWAIT_CARD, and a removed card returns it to
        /// AWAIT_CARD.
        /// </summary>
        private LoginState LoginState { set; get; }
        private Employee Employee { set; get; } //The employee whose card was inserted
        /// <summary>
        /// Static, so the record loaded here outlives the page and is reachable from other types in
        /// the assembly.
        /// </summary>
        internal static Terminal Terminal { set; get; } //Information about the terminal, where this app is running

        /// <summary>
        /// Set by InitSmartCardReaderAsync to the first reader found, or by
        /// VirtualCardListView_SelectionChanged in debug mode; OnNavigatedFrom detaches the card
        /// events from whichever reader it holds then.
        /// </summary>
        private SmartCardReader SCReader { set; get; } //the reader to use the card
        private SmartCard InsertedCard { set; get; } //Card that was inserted at the time
        private IFingerPrintReader FPReader { set; get; } //Reader to use fingerprints

        /// <summary>
        /// Replaced with a new engine on every DebugFingerprintAsync call.
        /// </summary>
        private static AfisEngine Afis;
        /// <summary>
        /// When false, HandleDebugging hides the debug buttons and the employee list, and skips
        /// loading employees and virtual cards.
        /// </summary>
        bool debugging = false;

        private List<Employee> employeeList;
        private List<SmartCard> virtualCardList;
        /// <summary>
        /// Kept so OnNavigatedFrom can cancel the periodic clock.
        /// </summary>
        private ThreadPoolTimer clockTimer;

        public LoginPage()
        {
            InitializeComponent();
            // The icon stays hidden until Initialization gets through the mode setup without an
            // exception.
            IkonaFontIcon.Visibility = Visibility.Collapsed;
        }
        
        /// <summary>
        /// Called from OnNavigatedTo without awaiting, since it is async void. Any exception from
        /// the steps below ends up as text in TerminalModeTextBlock instead of reaching the caller.
        /// </summary>
        public async void Initialization()
        {
            try
            {
                HandleDebugging(debugging);
                LoginState = LoginState.INITIALIZATION;

                SetUpClockAndDate();

                // Also writes a mode-specific status text, which the mode setup below may
                // overwrite.
                Terminal = LoadTerminalInfo(); // loads info and basic initialization of the terminal

                if (Terminal == null)
                {
                    TerminalModeTextBlock.Text = "Není spojení s databází. Prosím zkontrolujte nastavení serveru a aplikaci restartujte";
                    LoginState = LoginState.DATABASE_ERROR;
                    // Returning here leaves the card reader unset and the icon hidden, so nothing
                    // further can happen on this visit.
                    return;                    
                }

                switch (Terminal.Mode) //Basic setup according to terminalmode
                {
                    case Terminal.TerminalMode.Default:
                    case Terminal.TerminalMode.SmartCard:
                        await InitSmartCardsAsync();
                        break;
                    case Terminal.TerminalMode.Fingerprint:
                        await InitFingerprintsAsync();
                        break;
                    case Terminal.TerminalMode.Combination:
                        await InitCombinationAsync();
                        break;
                        
                }

                // Reached only when the mode setup finished without throwing, including when a
                // card error was only reported as text.
                IkonaFontIcon.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                TerminalModeTextBlock.Text = ex.Message;
            }
        }

        private async Task InitSmartCardsAsync() //setup which fits Default and SmartCard terminal modes
        {
            await InitSmartCardReaderAsync();

            // InitSmartCardReaderAsync catches its own failures and signals them only through
            // CARD_ERROR, so this check is what keeps the page from asking for a card when there
            // is no reader.
            if (LoginState != LoginState.CARD_ERROR)
            {
                LoginState = LoginState.AWAIT_CARD;
                textBlockStatus.Text = "Vložte čipovou kartu";
            }
        }

        private async Task InitFingerprintsAsync()
        {
            await InitFingerprintReaderAsync();

            // Same fingerprint glyph as LoadTerminalInfo and the debug button use. LoginState is
            // left at INITIALIZATION in this mode.
            IkonaFontIcon.Glyph = "\uE928";
            textBlockStatus.Text = "Pro přihlášení naskenujte otisk prstu";
            TerminalModeTextBlock.Text = "Spojení s databází v pořádku";
        }

        private async Task InitCombinationAsync()
        {
            await InitSmartCardReaderAsync();

            await InitFingerprintReaderAsync();

            // Only a card reader failure is checked. The fingerprint step sets no error state, so
            // a combination terminal with a working card reader always ends in AWAIT_CARD.
            if (LoginState != LoginState.CARD_ERROR)
            {
                LoginState = LoginState.AWAIT_CARD;
                textBlockStatus.Text = "Identifikujte se pomocí karty a poté naskenujte otisk prstu";
            }
        }

        /// <summary>
        /// loads the fingerprint from file - prototype/debugging version
        /// </summary>
        /// <returns></returns>
        private async Task<byte[]> DebugReadFingerprintAsync()
        {
            Windows.UI.Xaml.Media.Imaging.BitmapImage bitmapImage = null;
            int width, height;

            var picker = new FileOpenPicker();
            picker.ViewMode = PickerViewMode.Thumbnail;
            picker.SuggestedStartLocation = PickerLocationId.PicturesLibrary;
            picker.FileTypeFilter.Add(".jpg");
            picker.FileTypeFilter.Add(".jpeg");
            picker.FileTypeFilter.Add(".png");

            StorageFile storageFile = await picker.PickSingleFileAsync();
            // Cancelling the picker returns null, which DebugFingerprintAsync treats as "do
            // nothing".
            if (storageFile == null) return null; // výběr souboru zrušen
            if (storageFile != null) bitmapImage = new Windows.UI.Xaml.Media.Imaging.BitmapImage(new Uri(storageFile.Path));

            Windows.Storage.Streams.IRandomAccessStream stream = await storageFile.OpenAsync(Windows.Storage.FileAccessMode.Read);
            byte[] sourcePixels;
            using (stream)
            {
                // The width and height stored in the header come from the file's image properties,
                // not from the decoded pixel buffer.
                var imageProperties = await storageFile.Properties.GetImagePropertiesAsync();
                width = (int)imageProperties.Width;
                height = (int)imageProperties.Height;

                var decoder = await Windows.Graphics.Imaging.BitmapDecoder.CreateAsync(stream);
                var transform = new Windows.Graphics.Imaging.BitmapTransform()
                {
                    ScaledWidth = Convert.ToUInt32(bitmapImage.PixelWidth),
                    ScaledHeight = Convert.ToUInt32(bitmapImage.PixelHeight)
                };

                // Bgra8 yields four bytes per pixel, which the loop below relies on when it steps
                // through the source in strides of 4.
                var pixelProvider = await decoder.GetPixelDataAsync(
                Windows.Graphics.Imaging.BitmapPixelFormat.Bgra8,
                Windows.Graphics.Imaging.BitmapAlphaMode.Straight,
                transform,
                Windows.Graphics.Imaging.ExifOrientationMode.IgnoreExifOrientation,
                Windows.Graphics.Imaging.ColorManagementMode.DoNotColorManage);

                sourcePixels = pixelProvider.DetachPixelData();
            }

            sourcePixels = sourcePixels.ToArray();
            // The result is an 8-byte header followed by one gray byte per pixel. For example, a
            // 300-by-400 image gives 8 + 120000 bytes.
            byte[] pixelData = new byte[8 + height * width];
            // BitConverter uses the machine's byte order. Height fills bytes 0 to 3 and width
            // fills bytes 4 to 7.
            byte[] h = BitConverter.GetBytes(height);
            byte[] w = BitConverter.GetBytes(width);
            pixelData[0] = h[0];
            pixelData[1] = h[1];
            pixelData[2] = h[2];
            pixelData[3] = h[3];
            pixelData[4] = w[0];
            pixelData[5] = w[1];
            pixelData[6] = w[2];
            pixelData[7] = w[3];
            
            for (int i = 0; i < height * width; i++)
            {
                // Each gray byte is a weighted sum of the pixel's first three channel bytes, and
                // the alpha byte is ignored. For example, bytes 100, 200 and 50 give 30 + 118 +
                // 5.5 = 153.5, which the byte cast truncates to 153.
                pixelData[8 + i] = (byte)(0.3 * sourcePixels[i * 4] + 0.59 * sourcePixels[i * 4 + 1] + 0.11 * sourcePixels[i * 4 + 2]);
            }

            return pixelData;
        }

        /// <summary>
        /// Initialization of Fingerprint reader
        /// </summary>
        /// <returns></returns>
        private async Task InitFingerprintReaderAsync()
        {
        }

        private void HandleDebugging(bool debugging)
        {
            if (debugging)
            {
                DebugButtonKarta.Visibility = Visibility.Visible;
                DebugButtonOtisk.Visibility = Visibility.Collapsed;
                ZaměstnanciListView.Visibility = Visibility.Visible;
                VirtualCardListView.Visibility = Visibility.Visible;

                LoadEmployees();
                // Not awaited, so the virtual card list is bound only once the reader enumeration
                // finishes, after initialization has moved on.
                LoadVirtualCardsAsync();
            }
            else
            {
                // VirtualCardListView is not hidden on this path; only the employee list and both
                // debug buttons are.
                ZaměstnanciListView.Visibility = Visibility.Collapsed;
                DebugButtonKarta.Visibility = Visibility.Collapsed;
                DebugButtonOtisk.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Collects the cards from every reader on the system, not just the first one, so a tester
        /// can pick which reader's card to simulate.
        /// </summary>
        private async Task LoadVirtualCardsAsync() // seznam virtuálních karet není potřeba
        {
            virtualCardList = new List<SmartCard>();

            string selector = SmartCardReader.GetDeviceSelector();
            var readers = await DeviceInformation.FindAllAsync(selector);

            foreach (var deviceInfo in readers)
            {
                var reader = await SmartCardReader.FromIdAsync(deviceInfo.Id);
                virtualCardList.AddRange(await reader.FindAllCardsAsync());
            }
            VirtualCardListView.ItemsSource = virtualCardList;
        }

        private void SetUpClockAndDate()
        {
            // The tick runs on a thread-pool thread every 1000 ms, which is why _clockTimer_Tick
            // has to marshal its text updates to the UI dispatcher.
            clockTimer = ThreadPoolTimer.CreatePeriodicTimer(new TimerElapsedHandler(_clockTimer_Tick), TimeSpan.FromMilliseconds(1000));
        }

        private Terminal InitFirstTimeTerminal()
        {
            Terminal t = new Terminal()
            {
                IpAddress = GetIpAddress(),
                Note = "Vytvořeno automaticky",
                Mode = Terminal.TerminalMode.SmartCard
            };
            // After saving, the record is read back by IP address, so the caller gets the stored
            // terminal instead of the locally built object.
            t.SaveToDb();
            t = LoadTerminalInfo();
            return t;
        }
        
        private Terminal LoadTerminalInfo() // Načte informace o terminálu (tmp)
        {
            var ip = GetIpAddress();

            // The terminal's identity is its first IPv4 address, as returned by GetIpAddress. If
            // no IPv4 address is found, the lookup gets null.
            Terminal terminal = Terminal.GetTerminalByIpAddress(ip); // get info about this terminal

            // A terminal seen for the first time is registered in SmartCard mode.
            if (terminal == null) terminal = InitFirstTimeTerminal(); //if this is the first time the terminal was used
            
            switch (terminal.Mode) //Basic setup according to terminalmode
            {
                case Terminal.TerminalMode.Default:
                    textBlockStatus.Text = "Pro přihlášení vložte čipovou kartu";
                    break;
                case Terminal.TerminalMode.SmartCard:
                    textBlockStatus.Text = "Pro přihlášení vložte čipovou kartu";
                    break;
                case Terminal.TerminalMode.Fingerprint:
                    textBlockStatus.Text = "Pro přihlášení naskenujte otisk prstu";
                    IkonaFontIcon.Glyph = "\uE928";
                    break;
                case Terminal.TerminalMode.Combination:
                    textBlockStatus.Text = "Pro přihlášení vložte čipovou kartu a pak naskenujte otisk prstu";
                    break;
            }
            return terminal;
        }

        private string GetIpAddress()
        {
            // Only host names with IPInformation belong to local adapters, and the first IPv4 one
            // wins. Without any, the method returns null.
            foreach (Windows.Networking.HostName localHostName in Windows.Networking.Connectivity.NetworkInformation.GetHostNames())
            {
                if (localHostName.IPInformation != null)
                {
                    if (localHostName.Type == Windows.Networking.HostNameType.Ipv4)
                    {
                        return localHostName.ToString();
                    }
                }
            }
            return null;
        }

        private async void InitVirtualSmartCardAsync()
        {
            SmartCardPinPolicy pinPolicy = new SmartCardPinPolicy();
            // The virtual card's PIN must be at least 4 characters long.
            pinPolicy.MinLength = 4;

            // 24 random bytes form the admin key, the same length as the 3DES keys that
            // ConfigureSmartCard generates.
            IBuffer buffer = CryptographicBuffer.GenerateRandom(24);
            await Windows.Devices.SmartCards.SmartCardProvisioning.RequestVirtualSmartCardCreationAsync("VirtualniKarta2", buffer, pinPolicy);
        }

        private async Task InitSmartCardReaderAsync()
        {
            string selector = SmartCardReader.GetDeviceSelector();
            // This enumeration sits outside the try, so an exception here propagates to the catch
            // in Initialization instead of setting CARD_ERROR.
            var readers = await DeviceInformation.FindAllAsync(selector);
            // Only the first reader found is used, and any others are ignored.
            var firstReader = readers.FirstOrDefault();

            try
            {
                // Thrown so that a missing reader is reported through the same catch path as a
                // failure to open one.
                if (firstReader == null) throw new Exception("Čtečka karet nebyla nalezena. Prosím připojte k terminálu čtečku karet");
               
                SCReader = await SmartCardReader.FromIdAsync(firstReader.Id);

                // From here on, card insertions on this reader drive login. OnNavigatedFrom
                // detaches these handlers again.
                SCReader.CardAdded += Reader_CardAddedAsync;
                SCReader.CardRemoved += SCReader_CardRemoved;
            }
            catch(Exception ex)
            {
                TerminalModeTextBlock.Text = ex.Message;
                LoginState = LoginState.CARD_ERROR;
            }
        }

        /// <summary>
        /// Triggered when card is removed. Also sets up login state.
        /// </summary>
        /// <param name="sender">unused</param>
        /// <param name="args">unused</param>
        private void SCReader_CardRemoved(SmartCardReader sender, CardRemovedEventArgs args)
        {
            // Clearing the card lets a reinserted card start a fresh login.
            InsertedCard = null;
            LoginState = LoginState.AWAIT_CARD;
        }

        /// <summary>
        /// Triggered when a card is detected. Finds the employee by the card, verifies the card and logs the employee in.
        /// </summary>
        /// <param name="sender">the reader that just detected a card. Should have <b>unique</b> Id.</param>
        /// <param name="args">Just holds information about the card</param>
        private async void Reader_CardAddedAsync(SmartCardReader sender, CardAddedEventArgs args)
        {
            // The card is looked up again through the reader and args is never read, which is why
            // VirtualCardButton_Click can pass null. If no card is found, nothing happens.
            var card = (await sender.FindAllCardsAsync()).FirstOrDefault();
            
            InsertedCard = card;

            if (InsertedCard != null)
            {
                bool check_pin = false;
                var provisioning = await Windows.Devices.SmartCards.SmartCardProvisioning.FromSmartCardAsync(InsertedCard);

                // The GUID stored on the card is the key into the employee table. An unknown card
                // finds no employee, and then nothing happens.
                Guid cardId = await provisioning.GetIdAsync();
                var employee = Employee.GetEmployeeByCardId(cardId);

                // A stored admin key means the card was already provisioned, so it must prove it
                // holds that same key before the PIN step.
                if(employee?.SmartCardAdminKey != null) 
                {
                    //verification per challenge-response
                    using (var challenge = await provisioning.GetChallengeContextAsync())
                    {
                        IBuffer key = employee.SmartCardAdminKeyToBuffer();
                        IBuffer response = ChallengeResponseAlgorithm.CalculateResponse(challenge.Challenge, key);


                        // The card checks the response against its own key, and a false result
                        // ends here without logging in.
                        check_pin = await challenge.VerifyResponseAsync(response);

                        if(check_pin)
                            check_pin &= await RequestPin(InsertedCard); //PIN ENTRY
                        if (check_pin)
                            LogInToMainPage(employee); 
                    }
                }
                else if(employee != null)
                {
                    // Navigation is only queued on the dispatcher, so provisioning below still
                    // runs for an employee whose record has no admin key yet.
                    LogInToMainPage(employee);

                    // After this call the card carries a new GUID and key, and the employee record
                    // is updated to match. The next insertion therefore takes the
                    // challenge-response path.
                    await ConfigureSmartCard(InsertedCard, employee);
                }
            }
        }

        /// <summary>
        /// First time card-use setup. Loads values like admin key.
        /// </summary>
        /// <param name="insertedCard">Card thrrough which you would like to setup</param>
        /// <param name="employee">Employee you are verifying for this card with.</param>
        /// <returns></returns>
        private async static Task ConfigureSmartCard(SmartCard insertedCard, Employee employee)
        {
            var provisioning = await Windows.Devices.SmartCards.SmartCardProvisioning.FromSmartCardAsync(insertedCard);

            using (var challenge = await provisioning.GetChallengeContextAsync())
            {
                // 24 bytes fits the 3DES key that ChallengeResponseAlgorithm builds from this
                // value on later insertions.
                IBuffer secretKey = CryptographicBuffer.GenerateRandom(24);//24-byte key for 3DES

                employee.SmartCardAdminKey = secretKey.ToArray();
                // A new GUID replaces the employee's previous card id, so lookups by the old GUID
                // no longer find this employee.
                employee.SmartCardId = Guid.NewGuid(); //only for first-time setup

                // The second argument asks for the card to be formatted while the new key and id
                // are written.
                await challenge.ProvisionAsync(secretKey, true, employee.SmartCardId);
                // The database is written only after ProvisionAsync has returned. If provisioning
                // throws, the stored record keeps its old key and GUID, although the in-memory
                // employee already holds the new values.
                employee.UpdateAdminKeyAndGuid(); // až když karta klíč a id přijala
            }
        }

        private async static Task<bool> RequestPin(SmartCard insertedCard)
        {
            var provisioning = await Windows.Devices.SmartCards.SmartCardProvisioning.FromSmartCardAsync(insertedCard);
            // Whatever this provisioning request returns is ANDed into check_pin by
            // Reader_CardAddedAsync.
            return await provisioning.RequestPinChangeAsync();
        }
        private async static Task<bool> RequestPinChange(SmartCard insertedCard)
        {
            var provisioning = await Windows.Devices.SmartCards.SmartCardProvisioning.FromSmartCardAsync(insertedCard);

            return await provisioning.RequestPinChangeAsync();
        }
        private async static Task<bool> RequestPinReset(SmartCard insertedCard, IBuffer adminKey)
        {
            var provisioning = await Windows.Devices.SmartCards.SmartCardProvisioning.FromSmartCardAsync(insertedCard);

            // The system invokes the callback with the card's challenge. The response is computed
            // with the same 3DES algorithm used for verification on card insertion.
            return await provisioning.RequestPinResetAsync((pinResetSender, request) =>
            {
                var def = request.GetDeferral();
                try
                {
                    IBuffer response = ChallengeResponseAlgorithm.CalculateResponse(request.Challenge, adminKey);
                    request.SetResponse(response);
                }
                finally
                {
                    // Completing the deferral in finally means the reset request is answered even
                    // if computing the response throws.
                    def.Complete();
                }
            });
        }  //NOT NEEDED currently yet

        private static class ChallengeResponseAlgorithm //Used in CardAdded event to determine if special key phrase is known by card
        {
            public static IBuffer CalculateResponse(IBuffer challenge, IBuffer adminkey)
            {
                if (challenge == null) throw new ArgumentNullException("challenge");
                if (adminkey == null) throw new ArgumentNullException("adminkey");

                // Triple DES in CBC mode without padding, so the challenge length must be a
                // multiple of the 8-byte block.
                var keyMaterialProvider = SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithmNames.TripleDesCbc);

                // The admin key must be a valid 3DES key length, such as the 24 bytes generated in
                // ConfigureSmartCard.
                CryptographicKey keyMaterial = keyMaterialProvider.CreateSymmetricKey(adminkey);
                // The encrypted challenge is the response. The card computes the same value with
                // its stored key and compares the two.
                IBuffer encryptdata = CryptographicEngine.Encrypt(keyMaterial, challenge, null);

                return encryptdata;
            }
        }

        private void LoadEmployees()
        {
            employeeList = Employee.GetEmployees();
            // DebugButtonKarta_Click indexes employeeList by the list view's selected index, which
            // only works while this list is the bound source.
            ZaměstnanciListView.ItemsSource = employeeList;
        }

        private void _clockTimer_Tick(ThreadPoolTimer timer)
        {
            DateTime now = DateTime.Now;
            // Custom format strings fix the output to 24-hour time and a day, month, year order
            // with dots.
            string time = now.ToString("HH:mm:ss"); //System formatting is behaving badly, so here is an alternative 
            string date = now.ToString("d. M. yyyy"); // forces Day/Month/Year regardless of the Language setting.

            // The returned operation is discarded on purpose. Text controls may only be set on the
            // UI thread, while this method runs on a thread-pool thread.
            var ignored = Windows.ApplicationModel.Core.CoreApplication.MainView.CoreWindow.Dispatcher.RunAsync(CoreDispatcherPriority.Normal,
                () =>
                {
                    textBlockDate.Text = date;
                    textBlockTime.Text = time;
                }
            );
        }

        private async void Button_ClickAsync(object sender, RoutedEventArgs e)
        {
            // Switches the debug UI from the card button to the fingerprint button.
            IkonaFontIcon.Glyph = "\uE928";
            DebugButtonKarta.Visibility = Visibility.Collapsed;
            DebugButtonOtisk.Visibility = Visibility.Visible;
        }

        private void DebugButtonKarta_Click(object sender, RoutedEventArgs e)
        {
            // A selected index of -1 means no employee is selected, and then nothing happens.
            if (ZaměstnanciListView.SelectedIndex >= 0)
                LogInToMainPage(employeeList[ZaměstnanciListView.SelectedIndex]);
        }

        /// <summary>
        /// Navigates on the UI thread, since the CardAdded event comes on a background thread.
        /// </summary>
        private void LogInToMainPage(Employee emp)
        {
            var ignored = Dispatcher.RunAsync(CoreDispatcherPriority.Normal, () => Frame.Navigate(typeof(MainPage), emp));
        }
        
        private void VirtualCardButton_Click(object sender, RoutedEventArgs e)
        {
            // Simulates a card insertion on the current reader. The null args are fine because the
            // handler only queries the reader.
            Reader_CardAddedAsync(SCReader, null);
        }

        private void VirtualCardButtonAdd_Click(object sender, RoutedEventArgs e)
        {
            InitVirtualSmartCardAsync();
        }

        private void VirtualCardListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Changes only which reader VirtualCardButton_Click queries. The CardAdded and
            // CardRemoved handlers stay attached to the reader set during initialization.
            SCReader = virtualCardList[VirtualCardListView.SelectedIndex].Reader;
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // Runs the whole setup again on every visit, which is what restores the timer and card
            // handlers that OnNavigatedFrom removed.
            Initialization();
        }

        /// <summary>
        /// Stops the clock and the card events that Initialization set up, so that a page that is
        /// left neither ticks nor logs anyone in; the next visit sets them up again.
        /// </summary>
        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            clockTimer?.Cancel();
            if (SCReader != null)
            {
                SCReader.CardAdded -= Reader_CardAddedAsync;
                SCReader.CardRemoved -= SCReader_CardRemoved;
            }
            base.OnNavigatedFrom(e);
        }

        private void DebugButtonFingerprint_Click(object sender, RoutedEventArgs e)
        {
            DebugFingerprintAsync();
        }

        /// <summary>
        /// Algorithm to find employee by their fingerprint
        /// </summary>
        private async Task DebugFingerprintAsync()
        {
            Afis = new SourceAFIS.Simple.AfisEngine();

            // Null means the picker was cancelled, and then no matching is attempted.
            byte[] imageData = await DebugReadFingerprintAsync();
            if (imageData == null) return;

            SourceAFIS.Simple.Person probe = new SourceAFIS.Simple.Person();
            SourceAFIS.Simple.Fingerprint findfinger = new SourceAFIS.Simple.Fingerprint();
            findfinger.AsImageData = imageData;

            probe.Fingerprints.Add(findfinger);


            // Extraction turns the probe's grayscale image into a template that Verify can compare
            // against the stored templates.
            Afis.Extract(probe);
            
            List<Person> persons = new List<Person>();

            // Each employee is fetched again by id to read the stored fingerprint template, and
            // employees without one are skipped.
            employeeList = Employee.GetEmployees();
            
            foreach (Employee emp in employeeList)
            {
                Fingerprint absFinger = new Fingerprint();
                var b = Employee.GetEmployeeById(emp.EmployeeId).FingerPrint;
                if (b == null) continue;
                absFinger.Template = b;
                var per = new Person();
                per.Id = emp.EmployeeId;
                per.Fingerprints.Add(absFinger);
                persons.Add(per);
            }
            
            foreach(Person person in persons)
            {
                var score = Afis.Verify(probe, person);
                // Any positive score counts as a match and navigates with that employee. A zero
                // score shows the no-match text instead.
                if (score > 0)
                    Frame.Navigate(typeof(MainPage), employeeList.Find(emp => emp.EmployeeId == person.Id));
                else
                    TerminalModeTextBlock.Text = "Nenalezena shoda";
            }
        }
    }
}
