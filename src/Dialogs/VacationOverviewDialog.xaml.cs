/*
 * A content dialog that, as it is constructed, loads one employee's absence records through
 * Attendance.GetAbsencesForEmployee into a list. If loading throws, the exception message is shown
 * in the dialog title instead and the list stays null.
 */
using DPTerminal.AttendanceSystemBase;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Threading.Tasks;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace DPTerminal.Dialogs
{
    public sealed partial class VacationOverviewDialog : ContentDialog
    {
        private List<Attendance> data;
        /// <summary>
        /// Employee whose absences are loaded; it is 0 when the public constructor is called
        /// without it.
        /// </summary>
        private int IdZaměstnance;

        /// <summary>
        /// Sets a fixed title; the public constructor does not chain to this one.
        /// </summary>
        private VacationOverviewDialog()
        {
            this.InitializeComponent();

            this.Title = "Přehled nepřítomnosti";
        }

        public VacationOverviewDialog(bool docházka, int IdZaměstnance = 0)
        {
            this.InitializeComponent();
            this.IdZaměstnance = IdZaměstnance;

            // With no await inside, this runs synchronously, filling data before the constructor
            // returns; a failed load shows its error in the title.
            LoadAndDisplayData();
        }

        private async Task LoadAndDisplayData()
        {
            try
            {
                // If this throws, data keeps its earlier value, which is null on the first load.
                data = Attendance.GetAbsencesForEmployee(IdZaměstnance);
            }
            catch (Exception ex)
            {
                this.Title = "Nepřítomnost se nepodařilo načíst: " + ex.Message;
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
