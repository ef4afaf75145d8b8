/*
 * Drives the attendance page an employee sees after logging in. It shows a clock refreshed every
 * second, loads the employee's attendance records and treats the first one returned as the active
 * record. The page state comes from which of that record's break start, break end and end times
 * are still null, and that state enables the four punch buttons. Each punch writes one time column
 * to the Attendance table and advances the state through ARRIVAL, BREAK_DEPARTURE, BREAK_ARRIVAL,
 * DEPARTURE and FINISHED. OnNavigatedTo must run before any punch, because it sets EmployeeId and
 * ActiveAttendance, which the punch handlers read. Absences are inserted as separate whole-day
 * records.
 */
using DPTerminal.AttendanceSystemBase;
using DPTerminal.Database;
using DPTerminal.Dialogs;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using Windows.ApplicationModel.Core;
using Windows.System.Threading;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DPTerminal
{
    public sealed partial class MainPage : Page
    {
        /// <summary>
        /// Periodic clock timer, created in the constructor and cancelled when the page is left.
        /// </summary>
        private ThreadPoolTimer _clockTimer = null;
        public int TerminalId { get; set; }
        public int EmployeeId { get; set; }
        public int AttendanceTypeId { get; set; }
        private DPTerminal.AttendanceSystemBase.Attendance ActiveAttendance;
        private DPTerminal.AttendanceSystemBase.Employee ActiveEmployee;
        private AppState ApplicationState;

        public MainPage()
        {
            this.InitializeComponent();

            // Fills the clock at once, so it does not stay empty during the first second before
            // the timer fires.
            _clockTimer_Tick(null);
            _clockTimer = ThreadPoolTimer.CreatePeriodicTimer(_clockTimer_Tick, TimeSpan.FromMilliseconds(1000));
            // Every record written from this page carries the terminal that LoginPage found by
            // this machine's address, and arrivals carry attendance type 1.
            this.TerminalId = LoginPage.Terminal.TerminalId;
            AttendanceTypeId = 1;
            // This state enables no punch button, so nothing can be clicked until OnNavigatedTo
            // works out the real state.
            ApplicationState = AppState.EMPLOYEE_AUTHENTICATED;
            ButtonRow1.Visibility = Windows.UI.Xaml.Visibility.Visible;
            ButtonRow2.Visibility = Windows.UI.Xaml.Visibility.Visible;
            this.DebugTextBlock.Visibility = Windows.UI.Xaml.Visibility.Visible;
        }

        protected override void OnNavigatedTo(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            // The navigation parameter must be an Employee or null, or the cast throws. When it is
            // null, EmployeeId keeps its default of 0 and the lookup below runs with that value.
            var employee = (Employee)e.Parameter;
            if (employee != null)
            {
                this.EmployeeId = employee.EmployeeId;
                this.ActiveEmployee = employee;
                StatusTextBlock.Text = "Přihlášený uživatel:  " + employee.ToString();
            }

            if (DPTerminal.AttendanceSystemBase.Attendance.GetAttendancesForEmployee(EmployeeId).Count > 0)
            {
                this.ActiveAttendance = DPTerminal.AttendanceSystemBase.Attendance.GetAttendancesForEmployee(EmployeeId)[0];
                // Shows the end time when the record has one, and otherwise its start. For
                // example, an open record started at 07:05 shows that start date and 07:05.
                string last = ActiveAttendance.AttendanceEnd != null ? ActiveAttendance.AttendanceEnd.Value.ToShortDateString() + " " + ActiveAttendance.AttendanceEnd.Value.ToShortTimeString() : ActiveAttendance.AttendanceStart.ToShortDateString() + " " + ActiveAttendance.AttendanceStart.ToShortTimeString();
                StatusTextBlock.Text += "; poslední přihlášení: " + last;
            }
            else
            {
                // ActiveAttendance then stays null, so GetStatusOfEmployee returns ARRIVAL and
                // only the arrival button is enabled.
                DebugTextBlock.Text = "Nebyla načtena žádná vaše docházka. Vítejte poprvé v práci";
            }

            // Must come after ActiveAttendance is set, because GetStatusOfEmployee reads that
            // field and not its parameter.
            ApplicationState = GetStatusOfEmployee(EmployeeId);
            UpdateUI();
        }

        /// <summary>
        /// Each login makes a new page, so the clock of the page that is left is stopped.
        /// </summary>
        protected override void OnNavigatedFrom(Windows.UI.Xaml.Navigation.NavigationEventArgs e)
        {
            _clockTimer.Cancel();
            base.OnNavigatedFrom(e);
        }

        private void _clockTimer_Tick(ThreadPoolTimer timer)
        {
            DateTime now = DateTime.Now;
            // Both strings are built on the timer's thread-pool thread. Only the assignments to
            // the text blocks are queued to the UI thread.
            string time = now.ToString("HH:mm:ss");
            string date = now.ToString("d. M. yyyy");
            // UI elements may only be changed on the UI thread, so the update goes through the
            // main window's dispatcher. The returned task is discarded.
            CoreDispatcher d = CoreApplication.MainView.CoreWindow.Dispatcher;
            _ = d.RunAsync(CoreDispatcherPriority.Normal, () =>
            {
                textBlockDate.Text = date;
                textBlockTime.Text = time;
            });
        }

        private void ButtonArrival_Click(object sender, RoutedEventArgs e)
        {
            // Only the start time is written. The end and break columns are left out of the
            // insert, and the record is marked valid.
            string arrival = "INSERT INTO Attendance(AttendanceStart, EmployeeId, AttendanceTypeId, TerminalId, Valid) VALUES(@param1,@param2,@param3,@param4,'True')";
            SqlConnection connection = new SqlConnection(DBHelper.ConnectionString);
            connection.Open();
            SqlCommand cmd = new SqlCommand(arrival, connection);
            cmd.Parameters.Add("@param1", SqlDbType.DateTime).Value = DateTime.Now;
            cmd.Parameters.Add("@param2", SqlDbType.Int, 50).Value = this.EmployeeId;
            cmd.Parameters.Add("@param3", SqlDbType.Int, 50).Value = this.AttendanceTypeId;
            cmd.Parameters.Add("@param4", SqlDbType.Int, 50).Value = this.TerminalId;
            cmd.CommandType = CommandType.Text;
            cmd.ExecuteNonQuery();
            connection.Close();
            // The break and departure handlers update the record held here by its AttendanceId.
            // This must therefore be the row just inserted, or their updates land on a different
            // record.
            this.ActiveAttendance = DPTerminal.AttendanceSystemBase.Attendance.GetAttendancesForEmployee(EmployeeId)[0];
            // Matches what GetStatusOfEmployee derives for a record that has only a start time.
            ApplicationState = AppState.BREAK_DEPARTURE;
            UpdateUI();
        }

        /// <summary>
        /// ShowAsync throws if another ContentDialog is already open. The catch swallows that, so
        /// the message is then simply not shown.
        /// </summary>
        private async void DisplayDialog(string nadpis, string obsah)
        {
            ContentDialog messageDialog = new ContentDialog()
            {
                Title = nadpis,
                Content = obsah,
                CloseButtonText = "Ok",
            };
            try
            {
                await messageDialog.ShowAsync();
            }
            catch (Exception) { }

        }

        /// <summary>
        /// Every button is disabled first, then only the ones for the current state are enabled.
        /// EMPLOYEE_AUTHENTICATED and FINISHED leave all four disabled. Departure is also enabled
        /// before and during a break, so the day can end without a break or in the middle of one.
        /// </summary>
        private void UpdateUI()
        {
            ButtonPrichod.IsEnabled = false;
            ButtonOdchodPauza.IsEnabled = false;
            ButtonPrichodPauza.IsEnabled = false;
            ButtonOdchod.IsEnabled = false;
            switch (this.ApplicationState)
            {
                case AppState.EMPLOYEE_AUTHENTICATED:
                    break;
                case AppState.ARRIVAL:
                    ButtonPrichod.IsEnabled = true;
                    break;
                case AppState.BREAK_DEPARTURE:
                    ButtonOdchod.IsEnabled = true;
                    ButtonOdchodPauza.IsEnabled = true;
                    break;
                case AppState.BREAK_ARRIVAL:
                    ButtonOdchod.IsEnabled = true;
                    ButtonPrichodPauza.IsEnabled = true;
                    break;
                case AppState.DEPARTURE:
                    ButtonOdchod.IsEnabled = true;
                    break;
                case AppState.FINISHED:
                    break;
            }
            return;
        }

        private AppState GetStatusOfEmployee(int ID_ZAMESTNANCE)
        {
            // The employee id argument is not used. The state is derived only from the
            // ActiveAttendance field.
            DPTerminal.AttendanceSystemBase.Attendance posledni = this.ActiveAttendance;

            // && binds tighter than ||, so this tests for no record, or a record with end, break
            // start and break end all set.
            if (posledni == null || posledni.AttendanceEnd != null && posledni.BreakStart != null && posledni.BreakEnd != null)
            {
                return AppState.ARRIVAL;
            }
            else if (posledni.BreakStart == null && posledni.BreakEnd == null && posledni.AttendanceEnd == null)
            {
                // Hours since the open record started, measured from the current local time.
                TimeSpan dif = DateTime.Now.Subtract(posledni.AttendanceStart);
                // Example: arrival at 06:00 checked at 18:30 gives 12.5 h, so the edit dialog
                // opens. It is not awaited, so the state is BREAK_DEPARTURE until the departure is saved.
                if (dif.TotalHours > 12) //If arrived more than 12 hours, show dialog
                {
                    EditAttendanceDialog dialog = new EditAttendanceDialog(this.ActiveAttendance);
                    // A saved departure closes the record, so the next step is a new arrival.
                    dialog.PrimaryButtonClick += (s, a) => { ApplicationState = AppState.ARRIVAL; UpdateUI(); };
                    _ = dialog.ShowAsync();
                }
                // Worked cases for the remaining branches: break start set with break end and end
                // null gives BREAK_ARRIVAL, and both breaks set with end null gives DEPARTURE.
                return AppState.BREAK_DEPARTURE;
            }
            else if (posledni.BreakStart != null && posledni.BreakEnd == null && posledni.AttendanceEnd == null)
            {
                return AppState.BREAK_ARRIVAL;
            }
            else if (posledni.BreakStart != null && posledni.BreakEnd != null && posledni.AttendanceEnd == null)
            {
                return AppState.DEPARTURE;
            }
            // Reached by any other mix of nulls. For example, an end set with no break, or a break
            // end without a break start, gives ARRIVAL.
            return AppState.ARRIVAL;
        }

        private void ButtonBreakDeparture_Click(object sender, RoutedEventArgs e)
        {
            // With no active record there is no AttendanceId to update, so the click does nothing.
            if (ActiveAttendance == null) return;
            // The in-memory record is updated first so it matches the database. The SQL parameter
            // reads the clock again, so the two times can differ by a few milliseconds.
            ActiveAttendance.BreakStart = DateTime.Now;

            string command = "UPDATE Attendance SET BreakStart = @param1 WHERE AttendanceId = @param2";
            SqlConnection connection = new SqlConnection(DBHelper.ConnectionString);
            connection.Open();
            SqlCommand cmd = new SqlCommand(command, connection);
            cmd.Parameters.Add("@param1", SqlDbType.DateTime).Value = DateTime.Now;
            cmd.Parameters.Add("@param2", SqlDbType.Int).Value = ActiveAttendance.AttendanceId;
            cmd.CommandType = CommandType.Text;
            cmd.ExecuteNonQuery();
            connection.Close();
            // Only break arrival and departure stay enabled.
            ApplicationState = AppState.BREAK_ARRIVAL;
            UpdateUI();
        }

        private void ButtonBreakArrival_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveAttendance == null) return;
            ActiveAttendance.BreakEnd = DateTime.Now;

            string command = "UPDATE Attendance SET BreakEnd = @param1 WHERE AttendanceId = @param2";
            SqlConnection connection = new SqlConnection(DBHelper.ConnectionString);
            connection.Open();
            SqlCommand cmd = new SqlCommand(command, connection);
            cmd.Parameters.Add("@param1", SqlDbType.DateTime).Value = DateTime.Now;
            cmd.Parameters.Add("@param2", SqlDbType.Int).Value = ActiveAttendance.AttendanceId;
            cmd.CommandType = CommandType.Text;
            cmd.ExecuteNonQuery();
            connection.Close();
            // A finished break leaves departure as the only step.
            ApplicationState = AppState.DEPARTURE;
            UpdateUI();
        }

        private void ButtonDeparture_Click(object sender, RoutedEventArgs e)
        {
            if (ActiveAttendance == null) return;
            // Once the end is set, the next login derives ARRIVAL for this record, so a new day
            // starts with a fresh insert.
            ActiveAttendance.AttendanceEnd = DateTime.Now;

            string command = "UPDATE Attendance SET AttendanceEnd = @param1 WHERE AttendanceId = @param2";
            SqlConnection connection = new SqlConnection(DBHelper.ConnectionString);
            connection.Open();
            SqlCommand cmd = new SqlCommand(command, connection);
            cmd.Parameters.Add("@param1", SqlDbType.DateTime).Value = DateTime.Now;
            cmd.Parameters.Add("@param2", SqlDbType.Int).Value = ActiveAttendance.AttendanceId;
            cmd.CommandType = CommandType.Text;
            cmd.ExecuteNonQuery();
            connection.Close();
            // FINISHED disables every punch button until the employee logs out and back in.
            ApplicationState = AppState.FINISHED;
            UpdateUI();
        }

        private void ButtonAbsence_Click(object sender, RoutedEventArgs e)
        {
            // The returned task is not awaited. InputAbsence catches its own exceptions and shows
            // them in a dialog.
            InputAbsence();
        }

        private async System.Threading.Tasks.Task InputAbsence()
        {
            VacationDialog dialog = new VacationDialog();
            try
            {
                // Waits until the dialog closes. The dialog then exposes the entered absence, or
                // null, in which case nothing is saved.
                await dialog.ShowAsync();
                Attendance newAttendanceAbsence = dialog.DochazkaDovolena;
                if (newAttendanceAbsence != null)
                {
                    SqlConnection connection;
                    SqlCommand cmd;

                    // Cuts the start to midnight, so a start at 15:40 is stored as 00:00 of the
                    // same day. The end below is cut the same way.
                    newAttendanceAbsence.AttendanceStart = new DateTime(newAttendanceAbsence.AttendanceStart.Year, newAttendanceAbsence.AttendanceStart.Month, newAttendanceAbsence.AttendanceStart.Day, 0, 0, 0);

                    // A null end makes .Value throw. Control then goes to the catch below, which
                    // shows the error, and nothing is inserted.
                    newAttendanceAbsence.AttendanceEnd = new DateTime(newAttendanceAbsence.AttendanceEnd.Value.Year, newAttendanceAbsence.AttendanceEnd.Value.Month, newAttendanceAbsence.AttendanceEnd.Value.Day, 0, 0, 0);

                    newAttendanceAbsence.Employee = ActiveEmployee;
                    // The terminal is resolved from TerminalId, which the constructor takes from LoginPage.
                    newAttendanceAbsence.Terminal = Terminal.GetTerminalById(this.TerminalId);
                    // The note records when the absence was entered, in long date and time format.
                    newAttendanceAbsence.Note = "Zadáno " + DateTime.Now.ToLongDateString() + " " + DateTime.Now.ToLongTimeString();


                    //Insert to DB
                    string command = "INSERT INTO Attendance(AttendanceStart, AttendanceEnd, Note, EmployeeId, AttendanceTypeId, TerminalId, Valid) VALUES(@param1,@param2,@param3,@param4,@param5,@param6, 'True')";
                    connection = new SqlConnection(DPTerminal.Database.DBHelper.ConnectionString);
                    connection.Open();
                    cmd = new SqlCommand(command, connection);
                    cmd.Parameters.Add("@param1", SqlDbType.DateTime).Value = newAttendanceAbsence.AttendanceStart;
                    cmd.Parameters.Add("@param2", SqlDbType.DateTime).Value = newAttendanceAbsence.AttendanceEnd;
                    cmd.Parameters.Add("@param3", SqlDbType.NVarChar, 1000).Value = newAttendanceAbsence.Note;
                    cmd.Parameters.Add("@param4", SqlDbType.Int, 50).Value = newAttendanceAbsence.Employee.EmployeeId;
                    // The attendance type comes from the dialog's record, whereas arrivals always
                    // use type 1.
                    cmd.Parameters.Add("@param5", SqlDbType.Int, 50).Value = newAttendanceAbsence.AttendanceType.AttendanceTypeId;
                    cmd.Parameters.Add("@param6", SqlDbType.Int, 50).Value = newAttendanceAbsence.Terminal.TerminalId;
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                    connection.Close();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the dialog, the date handling or the insert ends here with its
                // message, and nothing further is saved.
                DisplayDialog("Nepřítomnost nebyla uložena", ex.Message);
            }
        }

        private void ButtonLogOut_Click(object sender, RoutedEventArgs e)
        {
            LogOut();
        }

        private void LogOut()
        {
            // Navigating away raises OnNavigatedFrom, which cancels this page's clock timer.
            this.Frame.Navigate(typeof(LoginPage));
        }

        private void ButtonAttendanceOverview_Click(object sender, RoutedEventArgs e)
        {
            // Opened without awaiting, for the logged-in employee's id.
            OverviewDialog dialog = new OverviewDialog(true, this.EmployeeId);
            _ = dialog.ShowAsync();
        }

        private void ButtonAbsenceOverview_Click(object sender, RoutedEventArgs e)
        {
            // Also shown without awaiting. It receives false where the attendance overview
            // receives true.
            VacationOverviewDialog dialog = new VacationOverviewDialog(false, this.EmployeeId);
            _ = dialog.ShowAsync();
        }
    }
}
