/*
 * Shows one fee schedule from the Dentrix database, read over ODBC, as procedure codes with their
 * fee and use count, and writes it to a CSV file. The constructor fills the schedule box with the
 * distinct schedule numbers and selects the first one. Its change event calls LoadFeeSchedule,
 * which rebuilds m_procCodes and calls ShowProcCodes; that method sorts the shared list in place
 * according to the check box and redraws it. ExportFeeSchedule writes m_procCodes as it stands, so
 * the file follows the last display order.
 */
using System;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Globalization;
using System.IO;
using System.Windows.Forms;

namespace FSEAT
{
    // ** The main window: the codes of a fee schedule with their fees and quantities, and their export **
    public class FseatForm : Form
    {
        /// <summary>
        /// Each query opens its own connection through this ODBC data source name.
        /// </summary>
        const string k_ConnectionString = "DSN=Dentrix";
        const string k_Caption = "Fee Schedule Export and Analysis Tool";

        #region Controls
        private ComboBox m_feeSchedules = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private CheckBox m_sortByADACode = new CheckBox { Text = "Sort by ADA code", Dock = DockStyle.Top };
        private ListView m_list = new ListView { View = View.Details, FullRowSelect = true, Dock = DockStyle.Fill };
        private Button m_export = new Button { Text = "Export...", Dock = DockStyle.Bottom };
        #endregion

        private List<ProcCode> m_procCodes = new List<ProcCode>();

        public FseatForm(int iVersion)
        {
            // The two last digits carry major and minor: 14 gives 14 / 10 = 1 and 14 % 10 = 4, so
            // the caption ends in "R1.4".
            Text = k_Caption + " - Dentrix R" + iVersion / 10 + "." + iVersion % 10;
            Width = 600;
            Height = 450;
            m_list.Columns.Add("ADA Code", 90);
            m_list.Columns.Add("Description", 300);
            m_list.Columns.Add("Fee", 80, HorizontalAlignment.Right);
            m_list.Columns.Add("Quantity", 80, HorizontalAlignment.Right);
            // WinForms docks in reverse order of adding, so the list added first fills what the
            // top and bottom controls leave, and the schedule box sits above the check box.
            Controls.AddRange(new Control[] { m_list, m_sortByADACode, m_feeSchedules, m_export });

            // The items are boxed ints added by the query below, so the cast holds.
            m_feeSchedules.SelectedIndexChanged += (sender, e) => LoadFeeSchedule((int)m_feeSchedules.SelectedItem);
            m_sortByADACode.CheckedChanged += (sender, e) => ShowProcCodes();
            m_export.Click += (sender, e) =>
            {
                SaveFileDialog dialog = new SaveFileDialog { Filter = "CSV files (*.csv)|*.csv" };
                if (dialog.ShowDialog(this) == DialogResult.OK) ExportFeeSchedule(dialog.FileName);
            };

            try
            {
                using (OdbcConnection conn = new OdbcConnection(k_ConnectionString))
                {
                    conn.Open();
                    OdbcDataReader reader = new OdbcCommand("SELECT DISTINCT feesched FROM fee ORDER BY feesched", conn).ExecuteReader();
                    while (reader.Read()) m_feeSchedules.Items.Add(Convert.ToInt32(reader.GetValue(0)));
                }
            }
            catch
            {
                // After this the box stays empty, so nothing is selected below and the list stays
                // blank.
                MessageBox.Show("Unable to open the Dentrix database.", k_Caption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            // Setting the index fires SelectedIndexChanged, which loads the lowest schedule number
            // because the query sorts ascending.
            if (m_feeSchedules.Items.Count > 0) m_feeSchedules.SelectedIndex = 0;
        }

        // ** Each code of the fee schedule with its fee, and how often it was done (proclog) **
        public void LoadFeeSchedule(int feeSched)
        {
            // Cleared first so a new schedule replaces the old codes instead of adding to them.
            m_procCodes.Clear();
            using (OdbcConnection conn = new OdbcConnection(k_ConnectionString))
            {
                conn.Open();
                // The inner join leaves out codes with no fee in this schedule; the subquery
                // counts proclog rows per code, giving 0 for a code never logged.
                OdbcDataReader reader = new OdbcCommand("SELECT p.id, p.adacode, p.description, f.amount, " +
                    "(SELECT COUNT(*) FROM proclog l WHERE l.proccodeid = p.id) " +
                    "FROM proccode p JOIN fee f ON f.proccodeid = p.id WHERE f.feesched = " + feeSched, conn).ExecuteReader();
                while (reader.Read())
                {
                    // The invariant culture only matters if the amount arrives as text, where it
                    // makes the period the decimal separator.
                    m_procCodes.Add(new ProcCode
                    {
                        m_procCodeId = Convert.ToInt32(reader.GetValue(0)),
                        m_aDACode = reader.GetValue(1).ToString(),
                        m_description = reader.GetValue(2).ToString(),
                        m_amt = Convert.ToDecimal(reader.GetValue(3), CultureInfo.InvariantCulture),
                        m_quantity = Convert.ToInt32(reader.GetValue(4))
                    });
                }
            }
            ShowProcCodes();
        }

        // ** Sort in ProcCode's order, by code id or by ADA code, and list **
        private void ShowProcCodes()
        {
            // A checked box means ADA code order, so SortByCode gets the inverse; every code gets
            // the flag before Sort so all comparisons use the same order.
            m_procCodes.ForEach(code => code.SortByCode = !m_sortByADACode.Checked);
            m_procCodes.Sort();
            m_list.Items.Clear();
            foreach (ProcCode code in m_procCodes)
                m_list.Items.Add(new ListViewItem(new[] { code.m_aDACode, code.m_description, code.m_amt.ToString("0.00"), code.m_quantity.ToString() }));
        }

        public void ExportFeeSchedule(string fileName)
        {
            // StreamWriter replaces a file that already exists.
            using (StreamWriter writer = new StreamWriter(fileName))
            {
                writer.WriteLine("ADA Code,Description,Fee,Quantity");
                // Descriptions are quoted with inner quotes doubled, as CSV requires, so commas
                // stay in one field; the fee uses two decimals in the invariant culture, so 95 is
                // written as 95.00 on any locale.
                foreach (ProcCode code in m_procCodes)
                    writer.WriteLine(String.Format(CultureInfo.InvariantCulture, "{0},\"{1}\",{2:0.00},{3}",
                        code.m_aDACode, code.m_description.Replace("\"", "\"\""), code.m_amt, code.m_quantity));
            }
        }
    }
}
