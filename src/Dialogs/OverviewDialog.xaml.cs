/*
 * Builds an attendance overview dialog whose constructor loads one employee's attendance records
 * into a private list. If the load throws, the dialog stays open and shows the error message in
 * its title instead.
 */
using DPTerminal.AttendanceSystemBase;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;

namespace DPTerminal.Dialogs
{
    public sealed partial class OverviewDialog : ContentDialog
    {
        /// <summary>
        /// Set only by a successful load. It stays null if Attendance.GetAttendancesForEmployee
        /// throws.
        /// </summary>
        private List<Attendance> data;
        /// <summary>
        /// Employee id passed to the load. It is 0 when the constructor gets no id.
        /// </summary>
        private int IdZaměstnance;

        /// <summary>
        /// Being private, this leaves the public constructor as the only way in, so every dialog
        /// starts a load.
        /// </summary>
        private OverviewDialog()
        {
            InitializeComponent();
        }

        public OverviewDialog(bool docházka, int IdZaměstnance = 0)
        {
            InitializeComponent();
            this.IdZaměstnance = IdZaměstnance;
            this.Title = "Přehled docházky";
            // With no await inside, this runs synchronously, filling data before the constructor
            // returns; a failed load shows its error in the title.
            _ = LoadAndDisplayData();
        }

        private async Task LoadAndDisplayData()
        {

            try
            {
                data = Attendance.GetAttendancesForEmployee(IdZaměstnance);
            }
            catch (Exception ex)
            {
                // Any exception is caught here, so a failed load never escapes the constructor.
                this.Title = "Docházku se nepodařilo načíst: " + ex.Message;
            }

        }

        private void ContentDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {

        }

        private void ContentDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
        {

        }

    }
}
