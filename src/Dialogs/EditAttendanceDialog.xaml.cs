/*
 * Lets the user add a forgotten departure to one record. The constructor presets both pickers to
 * the arrival. The primary button sets AttendanceEnd on the same object, so the caller sees it
 * too, and then saves it.
 */
using DPTerminal.AttendanceSystemBase;
using Windows.UI.Xaml.Controls;

namespace DPTerminal.Dialogs
{
    public sealed partial class EditAttendanceDialog : ContentDialog
    {
        private Attendance attendance;

        /// <summary>
        /// Doplnění zapomenutého odchodu k otevřenému záznamu docházky
        /// </summary>
        /// <param name="attendance">Záznam bez odchodu</param>
        public EditAttendanceDialog(Attendance attendance)
        {
            InitializeComponent();
            this.attendance = attendance;
            StartTextBlock.Text = "Příchod " + attendance.AttendanceStart.ToShortDateString() + " " + attendance.AttendanceStart.ToShortTimeString() + " nemá zaznamenaný odchod. Zadejte prosím datum a čas odchodu.";
            EndDatePicker.Date = attendance.AttendanceStart;
            EndTimePicker.Time = attendance.AttendanceStart.TimeOfDay;
        }

        private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {
            // The date picker's midnight plus the picked time: an arrival at 7:00 with 15:30
            // picked on that day gives 15:30 that day.
            attendance.AttendanceEnd = EndDatePicker.Date.Date + EndTimePicker.Time;
            // Saves by AttendanceId.
            attendance.UpdateAttendanceEnd();
        }
    }
}
