/*
 * Collects a new absence. The combo box lists the absence types with the first one preselected,
 * and the primary button builds DochazkaDovolena from both dates and the chosen type without
 * writing it to the database.
 */
using DPTerminal.AttendanceSystemBase;
using Windows.UI.Xaml.Controls;

namespace DPTerminal.Dialogs
{
    public sealed partial class VacationDialog : ContentDialog
    {
        /// <summary>
        /// Zadaná nepřítomnost; null, dokud ji uživatel neuloží. Konec nechaný prázdný zůstává null.
        /// </summary>
        public Attendance DochazkaDovolena { get; private set; }

        public VacationDialog()
        {
            InitializeComponent();
            AbsenceTypeComboBox.ItemsSource = AttendanceType.GetAbsenceTypes();
            AbsenceTypeComboBox.SelectedIndex = 0;
        }

        private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            // The cast holds because ItemsSource is a list of AttendanceType.
            DochazkaDovolena = new Attendance
            {
                AttendanceStart = StartDatePicker.Date.DateTime,
                AttendanceEnd = EndDatePicker.Date?.DateTime,
                AttendanceType = (AttendanceType)AbsenceTypeComboBox.SelectedItem
            };
        }
    }
}
