/*
 * Checks ProcCode's two sort orders directly, then the form's loading and export against the
 * database, comparing the CSV file line by line.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FSEAT;
using Xunit;

public class FseatTests
{
    [Fact]
    public void ProcCodesSortByCodeIdOrByADACodeWithNonNumericFirst()
    {
        List<ProcCode> codes = new List<ProcCode>
        {
            new ProcCode { m_procCodeId = 3, m_aDACode = "D1110" },
            new ProcCode { m_procCodeId = 1, m_aDACode = "00010" },
            new ProcCode { m_procCodeId = 2, m_aDACode = "D0120" }
        };
        // Without SortByCode set, the sort is expected to follow m_procCodeId.
        codes.Sort();
        Assert.Equal(new[] { 1, 2, 3 }, codes.Select(code => code.m_procCodeId));

        codes.ForEach(code => code.SortByCode = false);
        codes.Sort();
        // With the flag cleared, ADA codes starting with a letter come before the all-digit one.
        Assert.Equal(new[] { "D0120", "D1110", "00010" }, codes.Select(code => code.m_aDACode));
    }

    // ** Through the Dentrix stand-in (stubs/setup): fee schedule 2 of stubs/dentrix.sql **
    [Fact]
    public void ExportsTheFeesAndQuantitiesOfTheChosenFeeSchedule()
    {
        string fileName = Path.GetTempFileName();
        // The constructor also opens the database and loads the first schedule before schedule 2
        // is loaded.
        using (FseatForm form = new FseatForm(14))
        {
            Assert.Contains("R1.4", form.Text);
            form.LoadFeeSchedule(2);
            form.ExportFeeSchedule(fileName);
        }
        // Rows come in code-id order because the box is unchecked; 00010 has no proclog rows, so
        // its quantity is 0.
        Assert.Equal(new[]
        {
            "ADA Code,Description,Fee,Quantity",
            "D1110,\"Prophylaxis - adult\",95.00,2",
            "00010,\"Initial oral examination\",70.00,0",
            "D0120,\"Periodic oral evaluation\",52.25,3"
        }, File.ReadAllLines(fileName));
        File.Delete(fileName);
    }
}
