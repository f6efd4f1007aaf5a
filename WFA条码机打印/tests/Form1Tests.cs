/*
 * Checks Form1's print button and the DQTiaoXingMaDaYin printer helpers against a spooler folder
 * built for each test. Printers writes the printer list and the default name, and Jobs reads back
 * the job files written for one printer, in name order. ClickPrint shows a new Form1 and clicks
 * its print button, which prints two sample labels. The tests check which printer receives the
 * jobs, and that the default printer is switched to the first barcode printer only while printing
 * and set back afterwards, even when printing throws. Parallel runs are off because the spooler is
 * chosen through a process-wide environment variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static WFA条码机打印.Form1;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WFA条码机打印.Tests
{
    /// <summary>
    /// Each test gets its own print spooler stand-in folder (WINSPOOL_DIR, see stubs/winspool.c).
    /// </summary>
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// A GUID keeps each test's spooler folder apart; Dispose deletes it.
        /// </summary>
        private readonly string spooler = Path.Combine(Path.GetTempPath(), "winspool-" + Guid.NewGuid().ToString("N"));

        private void Printers(string defaultPrinter, params string[] printers)
        {
            Directory.CreateDirectory(spooler);
            // One printer per line, in the order GetPrinterList returns them.
            File.WriteAllLines(Path.Combine(spooler, "printers"), printers);
            File.WriteAllText(Path.Combine(spooler, "default"), defaultPrinter);
            Environment.SetEnvironmentVariable("WINSPOOL_DIR", spooler);
        }

        private string[] Jobs(string printer)
        {
            string folder = Path.Combine(spooler, "jobs", printer);
            // Sorting by file name makes jobs[0] the first label printed; a printer with no job
            // folder received no jobs.
            return Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f).Select(File.ReadAllText).ToArray() : new string[0];
        }

        private static void ClickPrint()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                // Single requires exactly one button with this text; PerformClick prints before
                // returning, so the jobs exist once ClickPrint ends, and the using block disposes
                // the form.
                form.Controls.OfType<Button>().Single(b => b.Text == "打印").PerformClick();
            }
        }

        public void Dispose()
        {
            Directory.Delete(spooler, true);
        }

        [Fact]
        public void StartShowsForm1WithItsPrintButton()
        {
            Printers("HP LaserJet 1020", "HP LaserJet 1020");
            using (Form1 form = new Form1())
            {
                form.Show();
                Assert.True(form.Visible);
                Assert.Equal("打印", form.Controls.OfType<Button>().Single().Text);
            }
        }

        [Fact]
        public void PrintButtonPrintsTheTwoLabelsOnTheBarcodePrinterAndRestoresTheDefault()
        {
            Printers("HP LaserJet 1020", "HP LaserJet 1020", "TSC TTP-244 Pro");

            ClickPrint();

            string[] jobs = Jobs("TSC TTP-244 Pro");
            // One job per label, each field printed as a "Name: value" line; ZongjianShu is 6 on
            // both labels.
            Assert.Equal(2, jobs.Length);
            Assert.Contains("TiaoMaHao: 0202225\n", jobs[0]);
            Assert.Contains("DianName: 示例市示例路\n", jobs[0]);
            Assert.Contains("KeHuPhone: 13800000000\n", jobs[0]);
            Assert.Contains("TiaoMaHao: 0202226\n", jobs[1]);
            Assert.Contains("DianName: 示例路店\n", jobs[1]);
            Assert.Contains("KeHuPhone: 13900000000\n", jobs[1]);
            Assert.All(jobs, job => Assert.Contains("ZongjianShu: 6\n", job));
            Assert.Empty(Jobs("HP LaserJet 1020"));
            Assert.Equal("HP LaserJet 1020", DQTiaoXingMaDaYin.GetDeaultPrinterName());
        }

        [Fact]
        public void ABarcodePrinterThatIsAlreadyTheDefaultIsUsedAndStaysTheDefault()
        {
            // The barcode printer is already the default here, so it is used and no default change
            // is left behind.
            Printers("Argox OS-214", "TSC TTP-244 Pro", "Argox OS-214");

            ClickPrint();

            Assert.Equal(2, Jobs("Argox OS-214").Length);
            Assert.Empty(Jobs("TSC TTP-244 Pro"));
            Assert.Equal("Argox OS-214", DQTiaoXingMaDaYin.GetDeaultPrinterName());
        }

        [Fact]
        public void TheFirstBarcodePrinterInListOrderIsPicked()
        {
            // Both barcode printers are listed; the one earlier in the list is chosen, and the
            // previous default comes back afterwards.
            Printers("HP LaserJet 1020", "HP LaserJet 1020", "Argox OS-214", "TSC TTP-244 Pro");

            ClickPrint();

            Assert.Equal(2, Jobs("Argox OS-214").Length);
            Assert.Empty(Jobs("TSC TTP-244 Pro"));
            Assert.Equal("HP LaserJet 1020", DQTiaoXingMaDaYin.GetDeaultPrinterName());
        }

        [Fact]
        public void WithoutABarcodePrinterTheLabelsGoToTheDefault()
        {
            // The code sets an empty name as the default, which the spooler refuses.
            Printers("HP LaserJet 1020", "HP LaserJet 1020", "Canon LBP2900");

            ClickPrint();

            Assert.Equal(2, Jobs("HP LaserJet 1020").Length);
            Assert.Equal("HP LaserJet 1020", DQTiaoXingMaDaYin.GetDeaultPrinterName());
        }

        [Fact]
        public void APrintThatFailsStillRestoresTheDefault()
        {
            Printers("HP LaserJet 1020", "HP LaserJet 1020", "TSC TTP-244 Pro");
            // A file where the jobs folder goes: the spooler can start no job, as when offline.
            File.WriteAllText(Path.Combine(spooler, "jobs"), "");

            // Both the button and a direct TiaoMaPrint call throw, yet the default is back each
            // time, so the restore runs even when printing fails.
            Assert.Throws<InvalidOperationException>(() => ClickPrint());
            Assert.Equal("HP LaserJet 1020", DQTiaoXingMaDaYin.GetDeaultPrinterName());
            Assert.Throws<InvalidOperationException>(() => new DQTiaoXingMaDaYin().TiaoMaPrint(new List<DQTiaoMaModal> { new DQTiaoMaModal() }));
            Assert.Equal("HP LaserJet 1020", DQTiaoXingMaDaYin.GetDeaultPrinterName());
        }

        [Fact]
        public void DqTiaoMaLabelsPrintEveryRecordField()
        {
            Printers("HP LaserJet 1020", "HP LaserJet 1020", "TSC TTP-244 Pro");
            List<DQTiaoMaModal> records = new List<DQTiaoMaModal>
            {
                new DQTiaoMaModal { TiaoMaHao = "0301001", LuMing = "示例", YiWuMing = "西装", Money = "25", UserName = "李四", Phone = "13700000000", QuYu = "A区", YiJiaHao = "C0101-01", ZhuangTai = "正常" },
                new DQTiaoMaModal { TiaoMaHao = "0301002", LuMing = "示例", YiWuMing = "大衣", Money = "40", UserName = "王五", Phone = "13600000000", QuYu = "B区", YiJiaHao = "C0101-02", ZhuangTai = "破损" },
            };

            // Calling TiaoMaPrint directly prints one job per record, with all nine fields in
            // column order.
            new DQTiaoXingMaDaYin().TiaoMaPrint(records);

            string[] jobs = Jobs("TSC TTP-244 Pro");
            Assert.Equal(2, jobs.Length);
            Assert.Equal("TiaoMaHao: 0301001\nLuMing: 示例\nYiWuMing: 西装\nMoney: 25\nUserName: 李四\nPhone: 13700000000\nQuYu: A区\nYiJiaHao: C0101-01\nZhuangTai: 正常\n", jobs[0]);
            Assert.Contains("UserName: 王五\n", jobs[1]);
            Assert.Equal("HP LaserJet 1020", DQTiaoXingMaDaYin.GetDeaultPrinterName());
        }

        [Fact]
        public void PrinterCallsListGetAndSetTheDefault()
        {
            // An empty default name makes GetDeaultPrinterName return ""; GetPrinterList gives the
            // names in file order, and SetPrinterToDefault changes what GetDeaultPrinterName
            // reports.
            Printers("", "HP LaserJet 1020", "TSC TTP-244 Pro", "Argox OS-214");

            Assert.Equal(new object[] { "HP LaserJet 1020", "TSC TTP-244 Pro", "Argox OS-214" }, DQTiaoXingMaDaYin.GetPrinterList().ToArray());
            Assert.Equal("", DQTiaoXingMaDaYin.GetDeaultPrinterName());
            DQTiaoXingMaDaYin.SetPrinterToDefault("Argox OS-214");
            Assert.Equal("Argox OS-214", DQTiaoXingMaDaYin.GetDeaultPrinterName());
        }
    }
}
