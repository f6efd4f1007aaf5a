/*
 * Builds label records and prints each one as a separate barcode label through a Crystal Reports
 * report on a printer whose name contains TSC or Argox. The print button fills two sample records
 * and passes them to DQTiaoXingMaDaYin.TiaoMaPrint. That method reads the Windows default printer
 * and, if it is not a barcode printer, finds one in the local printer list and makes it the
 * default. It copies the records into a typed DataTable, binds a one-row copy per record to the
 * report and prints it. In a finally block it sets the old default back. Printer lookup goes
 * through winspool P/Invoke: GetDefaultPrinter, SetDefaultPrinter and EnumPrinters, whose level-2
 * buffer is parsed by hand. The default-printer setting is shared with every other program of the
 * user, so the switch and the restore must stay paired around the print loop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using System.Security;
using System.Windows.Forms;

namespace WFA条码机打印
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// InitializeComponent creates button1 and attaches button1_Click and Form1_Load, so it has
        /// to run before the form is shown.
        /// </summary>
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds two hard-coded records that differ only in DianName, KeHuPhone and TiaoMaHao, so
        /// one click yields two labels, 0202225 first and then 0202226, in list order.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            DQTiaoMaModal_New dqTiaoMaModal1 = new DQTiaoMaModal_New();
           
            dqTiaoMaModal1.BiaoPai = "森马";
            dqTiaoMaModal1.DianName = "示例市示例路";
            dqTiaoMaModal1.JiaHao = "B0760-03";
            dqTiaoMaModal1.KeHuName = "张三";
            dqTiaoMaModal1.KeHuPhone = "13800000000";
            dqTiaoMaModal1.LuMing = "示例";
            dqTiaoMaModal1.PinMing = "衬衫";
            dqTiaoMaModal1.QuYiTime = "05-24";
            dqTiaoMaModal1.ShouYiTime = "05-19";
            dqTiaoMaModal1.TiaoMaHao = "0202225";
            dqTiaoMaModal1.YanSe = "黄色";
            dqTiaoMaModal1.ZhuangTai = "瑕疵 附件";
            // ZongjianShu is the only numeric field; every other value is a string passed to the
            // report unchanged.
            dqTiaoMaModal1.ZongjianShu = 6;
            DQTiaoMaModal_New dqTiaoMaModal2 = new DQTiaoMaModal_New();
            
            dqTiaoMaModal2.BiaoPai = "森马";
            dqTiaoMaModal2.DianName = "示例路店";
            dqTiaoMaModal2.JiaHao = "B0760-03";
            dqTiaoMaModal2.KeHuName = "张三";
            dqTiaoMaModal2.KeHuPhone = "13900000000";
            dqTiaoMaModal2.LuMing = "示例";
            dqTiaoMaModal2.PinMing = "衬衫";
            dqTiaoMaModal2.QuYiTime = "05-24";
            dqTiaoMaModal2.ShouYiTime = "05-19";
            dqTiaoMaModal2.TiaoMaHao = "0202226";
            dqTiaoMaModal2.YanSe = "黄色";
            dqTiaoMaModal2.ZhuangTai = "瑕疵 附件";
            dqTiaoMaModal2.ZongjianShu = 6;
            // The list's element type, DQTiaoMaModal_New, picks the first TiaoMaPrint overload at
            // compile time; a List<DQTiaoMaModal> would pick the other one.
            List<DQTiaoMaModal_New> dqTiaoMaModals = new List<DQTiaoMaModal_New>();

            DQTiaoXingMaDaYin tiaoXingMaDaYin = new DQTiaoXingMaDaYin();


            dqTiaoMaModals.Add(dqTiaoMaModal1);
            dqTiaoMaModals.Add(dqTiaoMaModal2);
            // The call is synchronous on the UI thread, so the form does not respond until every
            // label has been handed to the report and the default printer has been restored.
            tiaoXingMaDaYin.TiaoMaPrint(dqTiaoMaModals);
        }

        private void Form1_Load(object sender, EventArgs e)
        {

        }



        /// <summary>

        /// 条码机打印

        /// </summary>

        public class DQTiaoXingMaDaYin
        {

            #region 获取打印机、设置默认打印机

            /// <summary>
            /// size is both input and output: on entry it is the buffer capacity in characters, and
            /// on return it is the count of characters written or needed, including the terminating
            /// null.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("winspool.drv", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]

            internal static extern bool GetDefaultPrinter(System.Text.StringBuilder pszBuffer, ref int size); //获取默认打印机

            /// <summary>
            /// This changes the default printer for the current user, so other programs see the
            /// change too; TiaoMaPrint changes it before printing and puts the old value back
            /// afterwards.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("winspool.drv", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]

            internal static extern bool SetDefaultPrinter(string Name);//设置默认打印机



            /// <summary>
            /// No CharSet is given, so strings marshal as ANSI; pForm is passed by ref as the first
            /// byte of the caller's buffer, with cbBuf its size in bytes.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("winspool.drv", EntryPoint = "EnumForms")]

            internal static extern int EnumFormsA(IntPtr hPrinter, int Level, ref byte pForm, int cbBuf, ref int pcbNeeded, ref int pcReturned);
            /// <summary>
            /// Returns only the printer names, in the order EnumPrintersByFlag yields them, or an
            /// empty list when enumeration fails. TiaoMaPrint scans this order and takes the first
            /// match, so this order decides which barcode printer is used when several are
            /// installed.
            /// </summary>
            public static ArrayList GetPrinterList()

            {

                ArrayList sPrinters = new ArrayList();

                PRINTER_INFO_2[] Printers = EnumPrintersByFlag(PrinterEnumFlags.PRINTER_ENUM_LOCAL);

                for (int i = 0; i < Printers.Length; i++)
                {

                    sPrinters.Add(Printers[i].pPrinterName);

                }

                return sPrinters;

            }




            /// <summary>
            /// EnumPrintersByFlag calls this twice: once with no buffer to learn the byte count,
            /// then with a buffer of that size. Level 2 makes each returned record a
            /// PRINTER_INFO_2.
            /// </summary>
            [System.Runtime.InteropServices.DllImport("winspool.drv", CharSet = System.Runtime.InteropServices.CharSet.Auto, SetLastError = true)]

            private static extern bool EnumPrinters(PrinterEnumFlags Flags, string Name, uint Level, IntPtr pPrinterEnum, uint cbBuf, ref uint pcbNeeded, ref uint pcReturned);



            /// <summary>
            /// Managed copy of one level-2 printer record, filled field by field in
            /// EnumPrintersByFlag rather than by the marshaller. The field order matches the order
            /// in which the buffer is read. pDevMode and pSecurityDescriptor are kept as raw
            /// addresses and not followed.
            /// </summary>
            internal struct PRINTER_INFO_2
            {

                public string pServerName;

                public string pPrinterName;

                public string pShareName;

                public string pPortName;

                public string pDriverName;

                public string pComment;

                public string pLocation;

                public IntPtr pDevMode;

                public string pSepFile;

                public string pPrintProcessor;

                public string pDatatype;

                public string pParameters;

                public IntPtr pSecurityDescriptor;

                public uint Attributes;

                public uint Priority;

                public uint DefaultPriority;

                public uint StartTime;

                public uint UntilTime;

                public uint Status;

                public uint cJobs;

                public uint AveragePPM;

            }


            /// <summary>
            /// Mirrors the PRINTER_DEFAULTS layout that OpenPrinter takes. TiaoMaPrint passes it
            /// zeroed, which means no data type, no device mode and a DesiredAccess of 0.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
            internal struct structPrinterDefaults
            {
                [MarshalAs(UnmanagedType.LPTStr)] public string pDatatype;
                public IntPtr pDevMode;
                [MarshalAs(UnmanagedType.I4)] public int DesiredAccess;
            }

            /// <summary>
            /// On success phPrinter receives a handle that must be released with ClosePrinter.
            /// </summary>
            [DllImport("winspool.Drv", EntryPoint = "OpenPrinter", SetLastError = true, CharSet = CharSet.Unicode,
               ExactSpelling = false, CallingConvention = CallingConvention.StdCall),
               SuppressUnmanagedCodeSecurity]
            internal static extern bool OpenPrinter([MarshalAs(UnmanagedType.LPTStr)] string printerName, out IntPtr phPrinter, ref structPrinterDefaults pd);

            [DllImport("winspool.Drv", EntryPoint = "ClosePrinter", SetLastError = true, ExactSpelling = true,
               CallingConvention = CallingConvention.StdCall),
               SuppressUnmanagedCodeSecurity]
            internal static extern bool ClosePrinter(IntPtr hPrinter);

            /// <summary>
            /// Bit flags for EnumPrinters that may be ORed together. CONNECTIONS and FAVORITE share
            /// the value 4, and ICONMASK 0x00FF0000 spans the eight ICON bits from 0x00010000 to
            /// 0x00800000.
            /// </summary>
            [Flags]
            internal enum PrinterEnumFlags
            {

                PRINTER_ENUM_DEFAULT = 0x00000001,

                PRINTER_ENUM_LOCAL = 0x00000002,

                PRINTER_ENUM_CONNECTIONS = 0x00000004,

                PRINTER_ENUM_FAVORITE = 0x00000004,

                PRINTER_ENUM_NAME = 0x00000008,

                PRINTER_ENUM_REMOTE = 0x00000010,

                PRINTER_ENUM_SHARED = 0x00000020,

                PRINTER_ENUM_NETWORK = 0x00000040,

                PRINTER_ENUM_EXPAND = 0x00004000,

                PRINTER_ENUM_CONTAINER = 0x00008000,

                PRINTER_ENUM_ICONMASK = 0x00FF0000,

                PRINTER_ENUM_ICON1 = 0x00010000,

                PRINTER_ENUM_ICON2 = 0x00020000,

                PRINTER_ENUM_ICON3 = 0x00040000,

                PRINTER_ENUM_ICON4 = 0x00080000,

                PRINTER_ENUM_ICON5 = 0x00100000,

                PRINTER_ENUM_ICON6 = 0x00200000,

                PRINTER_ENUM_ICON7 = 0x00400000,

                PRINTER_ENUM_ICON8 = 0x00800000,

                PRINTER_ENUM_HIDE = 0x01000000

            }



            /// <summary>
            /// Uses the two-call pattern. The first EnumPrinters call, with no buffer and a size of
            /// 0, only writes the needed byte count into cbBuf. The second call fills a buffer of
            /// that size and sets pcReturned to the number of records. The string fields are copied
            /// into managed strings, and the buffer is freed on both the success path and the
            /// failure path.
            /// </summary>
            internal static PRINTER_INFO_2[] EnumPrintersByFlag(PrinterEnumFlags Flags)
            {

                uint cbBuf = 0;

                uint pcReturned = 0;


                // The result of this sizing call is overwritten below; only the cbBuf it reports
                // is used.
                bool rslt = EnumPrinters(PrinterEnumFlags.PRINTER_ENUM_LOCAL, null, 2, IntPtr.Zero, 0, ref cbBuf, ref pcReturned);

                // Memory from AllocHGlobal is not reclaimed by the garbage collector, which is why
                // both exits of this method call FreeHGlobal.
                IntPtr pPrinterEnum = System.Runtime.InteropServices.Marshal.AllocHGlobal((Int32)cbBuf);

                rslt = EnumPrinters(PrinterEnumFlags.PRINTER_ENUM_LOCAL, null, 2, pPrinterEnum, cbBuf, ref cbBuf, ref pcReturned);



                if (rslt)
                {
                    // The array is sized from pcReturned; with zero printers the loop is skipped
                    // and an empty array is returned.
                    PRINTER_INFO_2[] Printers = new PRINTER_INFO_2[pcReturned];

                    // The buffer is walked by hand in the native PRINTER_INFO_2 field order:
                    // IntPtr.Size bytes for each of the 13 pointer fields and 4 for each of the 8
                    // DWORD fields, so a record is 84 bytes in a 32-bit process and 136 in a 64-bit
                    // one. offset is never reset, so record i starts at base + i * record size.
                    long offset = pPrinterEnum.ToInt64();

                    for (int i = 0; i < pcReturned; i++)
                    {
                        // Each pointer field holds the address of a string. PtrToStringAuto copies
                        // that string into a managed string and returns null for a null pointer,
                        // so an unset server name comes back as null.
                        Printers[i].pServerName = System.Runtime.InteropServices.Marshal.PtrToStringAuto(System.Runtime.InteropServices.Marshal.ReadIntPtr(new IntPtr(offset)));
                        offset += IntPtr.Size;

                        Printers[i].pPrinterName = System.Runtime.InteropServices.Marshal.PtrToStringAuto(System.Runtime.InteropServices.Marshal.ReadIntPtr(new IntPtr(offset)));
                        offset += IntPtr.Size;
                        Printers[i].pShareName = System.Runtime.InteropServices.Marshal.PtrToStringAuto(System.Runtime.InteropServices.Marshal.ReadIntPtr(new IntPtr(offset)));
                        offset += IntPtr.Size;

                        Printers[i].pPortName = System.Runtime.InteropServices.Marshal.PtrToStringAuto(System.Runtime.InteropServices.Marshal.ReadIntPtr(new IntPtr(offset)));
                        offset += IntPtr.Size;

                        Printers[i].pDriverName = System.Runtime.InteropServices.Marshal.PtrToStringAuto(System.Runtime.InteropServices.Marshal.ReadIntPtr(new IntPtr(offset)));
                        offset += IntPtr.Size;

                        Printers[i].pComment = System.Runtime.InteropServices.Marshal.PtrToStringAuto(System.Runtime.InteropServices.Marshal.ReadIntPtr(new IntPtr(offset)));
                        offset += IntPtr.Size;

                        Printers[i].pLocation = System.Runtime.InteropServices.Marshal.PtrToStringAuto(System.Runtime.InteropServices.Marshal.ReadIntPtr(new IntPtr(offset)));
                        offset += IntPtr.Size;

                        // pDevMode is stored as an address only; no DEVMODE data is read from it.
                        Printers[i].pDevMode = System.Runtime.InteropServices.Marshal.ReadIntPtr(new IntPtr(offset));
                        offset += IntPtr.Size;

                        Printers[i].pSepFile = System.Runtime.InteropServices.Marshal.PtrToStringAuto(System.Runtime.InteropServices.Marshal.ReadIntPtr(new IntPtr(offset)));
                        offset += IntPtr.Size;

                        Printers[i].pPrintProcessor = System.Runtime.InteropServices.Marshal.PtrToStringAuto(System.Runtime.InteropServices.Marshal.ReadIntPtr(new IntPtr(offset)));
                        offset += IntPtr.Size;

                        Printers[i].pDatatype = System.Runtime.InteropServices.Marshal.PtrToStringAuto(System.Runtime.InteropServices.Marshal.ReadIntPtr(new IntPtr(offset)));
                        offset += IntPtr.Size;

                        Printers[i].pParameters = System.Runtime.InteropServices.Marshal.PtrToStringAuto(System.Runtime.InteropServices.Marshal.ReadIntPtr(new IntPtr(offset)));
                        offset += IntPtr.Size;

                        Printers[i].pSecurityDescriptor = System.Runtime.InteropServices.Marshal.ReadIntPtr(new IntPtr(offset));
                        offset += IntPtr.Size;

                        Printers[i].Attributes = (uint)System.Runtime.InteropServices.Marshal.ReadIntPtr(new IntPtr(offset));
                        offset += 4;



                        // The remaining DWORD fields are each read as a 32-bit int and cast to
                        // uint, so a value above int.MaxValue keeps its bit pattern rather than
                        // turning negative.
                        Printers[i].Priority = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(new IntPtr(offset));
                        offset += 4;

                        Printers[i].DefaultPriority = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(new IntPtr(offset));
                        offset += 4;

                        Printers[i].StartTime = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(new IntPtr(offset));
                        offset += 4;

                        Printers[i].UntilTime = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(new IntPtr(offset));
                        offset += 4;

                        Printers[i].Status = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(new IntPtr(offset));
                        offset += 4;

                        Printers[i].cJobs = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(new IntPtr(offset));
                        offset += 4;

                        Printers[i].AveragePPM = (uint)System.Runtime.InteropServices.Marshal.ReadInt32(new IntPtr(offset));
                        offset += 4;

                    }



                    // Clean up the memory

                    System.Runtime.InteropServices.Marshal.FreeHGlobal(pPrinterEnum);

                    // The strings were copied out before the free above, so the returned names
                    // stay usable after the buffer is gone.
                    return Printers;

                }



                // Reached when the second EnumPrinters call fails; callers get an empty array,
                // never null, so GetPrinterList can loop without a check.
                System.Runtime.InteropServices.Marshal.FreeHGlobal(pPrinterEnum);
                return new PRINTER_INFO_2[0];



            }

            /// <summary>
            /// Reads the default name into a 256-character buffer. Any failure, such as no default
            /// printer being set or a longer name, returns string.Empty instead of throwing, so
            /// TiaoMaPrint can call IndexOf on the result without a null check.
            /// </summary>
            public static string GetDeaultPrinterName()
            {

                System.Text.StringBuilder dp = new System.Text.StringBuilder(256);

                int size = dp.Capacity;

                if (GetDefaultPrinter(dp, ref size))
                {

                    return dp.ToString();

                }
                else
                {

                    return string.Empty;

                }
            }


            /// <summary>
            /// 设置打印机为默认打印机
            /// </summary>
            /// <param name="PrinterName">打印机名称</param>
            public static void SetPrinterToDefault(string PrinterName)
            {

                // The call has the same effect as the direct SetDefaultPrinter calls in
                // TiaoMaPrint and changes the setting for the whole user.
                SetDefaultPrinter(PrinterName);

            }


            #endregion
            /// <summary>
            /// Prints one label per record, in list order. needSetPrinter becomes 0 when the
            /// current default already contains TSC or Argox. Otherwise it stays -1, and the
            /// finally block below sets the saved default back. With an empty list nothing is
            /// printed, but the default is still switched when the current default is not a barcode
            /// printer, and then restored.
            /// </summary>
            public void TiaoMaPrint(List<DQTiaoMaModal_New> dqTiaoMaModals)
            {
                int needSetPrinter = -1;


                string defaultPrinterName = GetDeaultPrinterName();
                string tiaomaPrinterName = "";
                // IndexOf(string) is case-sensitive here, so a default named "tsc ttp-244" would
                // not count. Example: a default of "TSC TTP-244 Pro" gives needSetPrinter 0 and no
                // switch at all.
                if (defaultPrinterName.IndexOf("TSC") >= 0 || defaultPrinterName.IndexOf("Argox") >= 0)
                {
                    needSetPrinter = 0;
                }
                else //获取出条码机的名称
                {

                    // The first name containing either TSC or Argox wins by list position, not by
                    // brand. Example: for the list "Argox OS-214", "TSC TTP-244" the Argox printer
                    // is chosen. If nothing matches, tiaomaPrinterName stays empty.
                    ArrayList printerNameList = GetPrinterList();

                    for (int i = 0; i < printerNameList.Count; i++)
                    {
                        string printerName = printerNameList[i].ToString();
                        if (printerName.IndexOf("TSC") != -1)
                        {
                            tiaomaPrinterName = printerNameList[i].ToString();
                            break;
                        }
                        else if (printerName.IndexOf("Argox") != -1)
                        {
                            tiaomaPrinterName = printerNameList[i].ToString();
                            break;
                        }
                    }
                    // The default contains neither substring and any match contains one, so
                    // whenever a barcode printer was found the two names differ and the switch
                    // happens here.
                    if (defaultPrinterName != tiaomaPrinterName)//将打印机设置成条码机
                    {
                        SetDefaultPrinter(tiaomaPrinterName);
                    }
                }



                // Columns are set by index, so the order below must match the column order of the
                // typed tiaomaDaYinDataTable: DianName goes to column 0 and QuYiTime to column 12.
                DataSet1.tiaomaDaYinDataTable dt = new DataSet1.tiaomaDaYinDataTable();

                for (int i = 0; i < dqTiaoMaModals.Count; i++)
                {
                    DataRow dr = dt.NewRow();
                    dr[0] = dqTiaoMaModals[i].DianName;
                    dr[1] = dqTiaoMaModals[i].LuMing;
                    dr[2] = dqTiaoMaModals[i].TiaoMaHao;
                    dr[3] = dqTiaoMaModals[i].PinMing;
                    dr[4] = dqTiaoMaModals[i].YanSe;
                    dr[5] = dqTiaoMaModals[i].BiaoPai;
                    dr[6] = dqTiaoMaModals[i].JiaHao;
                    dr[7] = dqTiaoMaModals[i].ZongjianShu;
                    dr[8] = dqTiaoMaModals[i].ShouYiTime;
                    dr[9] = dqTiaoMaModals[i].KeHuName;
                    dr[10] = dqTiaoMaModals[i].KeHuPhone;
                    dr[11] = dqTiaoMaModals[i].ZhuangTai;
                    dr[12] = dqTiaoMaModals[i].QuYiTime;

                    dt.Rows.Add(dr);
                }




                #region 条码机
                // The using disposes the report even if printing throws. The try/finally inside it
                // runs first, so the default printer is restored before the report is disposed.
                using (WindowsFormsApplication1.CrystalReport1 crt = new WindowsFormsApplication1.CrystalReport1())
                {
                    try
                    {

                        // Each pass gives the report a table that holds only row i. Copy keeps the
                        // schema, Clear empties the rows, and ItemArray re-adds row i's values.
                        // With two records the report is bound and printed twice, once for each
                        // label.
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataTable dt1 = dt.Copy();
                            dt1.Clear();
                            dt1.Rows.Add(dt.Rows[i].ItemArray);
                            // The one-row table is bound as the report's data before each print,
                            // so each print covers just this record.
                            crt.SetDataSource(dt1);

                            IntPtr hPrinter = IntPtr.Zero;

                            structPrinterDefaults defaults = new structPrinterDefaults();

                            OpenPrinter(tiaomaPrinterName, out hPrinter, ref defaults);
                            // The handle is not used to print, so it is closed again at once.
                            ClosePrinter(hPrinter);
                            // Crystal Reports PrintToPrinter arguments: 1 copy, collated, pages 1
                            // to 9999. No printer name is set on the report in this code; the
                            // default-printer switch above is done before this loop runs.
                            crt.PrintToPrinter(1, true, 1, 9999);
                        }
                    }
                    finally
                    {
                        // The previous default is restored after the last label has been sent, or
                        // when a label fails to print.
                        if (needSetPrinter != 0)
                        {
                            SetDefaultPrinter(defaultPrinterName);
                        }
                    }
                }
                #endregion


            }


            /// <summary>
            /// Same flow as the DQTiaoMaModal_New overload: find or keep a barcode default, fill a
            /// table, print one row at a time, restore. It fills the nine-column
            /// dqTiaoMaDaYinDataTable and prints with the same CrystalReport1 class.
            /// </summary>
            public void TiaoMaPrint(List<DQTiaoMaModal> dqTiaoMaModals)
            {
                int needSetPrinter = -1;


                string defaultPrinterName = GetDeaultPrinterName();
                string tiaomaPrinterName = "";
                if (defaultPrinterName.IndexOf("TSC") >= 0 || defaultPrinterName.IndexOf("Argox") >= 0)
                {
                    needSetPrinter = 0;
                }
                else //获取出条码机的名称
                {

                    ArrayList printerNameList = GetPrinterList();

                    for (int i = 0; i < printerNameList.Count; i++)
                    {
                        string printerName = printerNameList[i].ToString();
                        if (printerName.IndexOf("TSC") != -1)
                        {
                            tiaomaPrinterName = printerNameList[i].ToString();
                            break;
                        }
                        else if (printerName.IndexOf("Argox") != -1)
                        {
                            tiaomaPrinterName = printerNameList[i].ToString();
                            break;
                        }
                    }
                    if (defaultPrinterName != tiaomaPrinterName)//将打印机设置成条码机
                    {
                        SetDefaultPrinter(tiaomaPrinterName);
                    }
                }



                // Here TiaoMaHao goes to column 0, unlike the other overload; columns 0 to 8 must
                // follow dqTiaoMaDaYinDataTable's column order.
                DataSet1.dqTiaoMaDaYinDataTable dt = new DataSet1.dqTiaoMaDaYinDataTable();

                for (int i = 0; i < dqTiaoMaModals.Count; i++)
                {
                    DataRow dr = dt.NewRow();
                    dr[0] = dqTiaoMaModals[i].TiaoMaHao;
                    dr[1] = dqTiaoMaModals[i].LuMing;
                    dr[2] = dqTiaoMaModals[i].YiWuMing;
                    dr[3] = dqTiaoMaModals[i].Money;
                    dr[4] = dqTiaoMaModals[i].UserName;
                    dr[5] = dqTiaoMaModals[i].Phone;
                    dr[6] = dqTiaoMaModals[i].QuYu;
                    dr[7] = dqTiaoMaModals[i].YiJiaHao;
                    dr[8] = dqTiaoMaModals[i].ZhuangTai;
                    dt.Rows.Add(dr);
                }




                #region 条码机
                using (WindowsFormsApplication1.CrystalReport1 crt = new WindowsFormsApplication1.CrystalReport1())
                {
                    try
                    {

                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            DataTable dt1 = dt.Copy();
                            dt1.Clear();
                            dt1.Rows.Add(dt.Rows[i].ItemArray);
                            crt.SetDataSource(dt1);

                            IntPtr hPrinter = IntPtr.Zero;

                            structPrinterDefaults defaults = new structPrinterDefaults();

                            // The handle is only opened and closed; nothing is written through it.
                            OpenPrinter(tiaomaPrinterName, out hPrinter, ref defaults);
                            ClosePrinter(hPrinter);
                            crt.PrintToPrinter(1, true, 1, 9999);
                        }
                    }
                    finally
                    {
                        // Runs after the last label or when a print throws. It does nothing when
                        // the default was already a TSC or Argox printer.
                        if (needSetPrinter != 0)
                        {
                            SetDefaultPrinter(defaultPrinterName);
                        }
                    }
                }
                #endregion


            }
        }

        /// <summary>
        /// Holds the nine string values that the DQTiaoMaModal overload of TiaoMaPrint copies into
        /// its table. Money is a string too, so no number formatting or rounding happens on the way
        /// to the report.
        /// </summary>
        public class DQTiaoMaModal
        {
            public string TiaoMaHao
            {
                get
                {
                    return tiaomaHao;
                }

                set
                {
                    tiaomaHao = value;
                }
            }

            public string LuMing
            {
                get
                {
                    return luMing;
                }

                set
                {
                    luMing = value;
                }
            }

            public string YiWuMing
            {
                get
                {
                    return yiWuMing;
                }

                set
                {
                    yiWuMing = value;
                }
            }

            public string Money
            {
                get
                {
                    return money;
                }

                set
                {
                    money = value;
                }
            }

            public string UserName
            {
                get
                {
                    return userName;
                }

                set
                {
                    userName = value;
                }
            }

            public string Phone
            {
                get
                {
                    return phone;
                }

                set
                {
                    phone = value;
                }
            }

            public string QuYu
            {
                get
                {
                    return quYu;
                }

                set
                {
                    quYu = value;
                }
            }

            public string YiJiaHao
            {
                get
                {
                    return yiJiaHao;
                }

                set
                {
                    yiJiaHao = value;
                }
            }

            public string ZhuangTai
            {
                get
                {
                    return zhuangTai;
                }

                set
                {
                    zhuangTai = value;
                }
            }

          

          

            private string tiaomaHao;

            private string luMing;

            private string yiWuMing;

            private string money;

            private string userName;

            private string phone;

            private string quYu;
            /// <summary>
            /// 衣架号
            /// </summary>
            private string yiJiaHao;
            /// <summary>
            /// 状态
            /// </summary>
            private string zhuangTai;


        }

        /// <summary>
        /// Holds the values of one label for the first TiaoMaPrint overload. Each property wraps a
        /// private field with no checks, so whatever is assigned reaches the DataRow unchanged.
        /// </summary>
        public class DQTiaoMaModal_New
        {
            /// <summary>
            /// 店名
            /// </summary>
            public string DianName
            {
                get
                {
                    return dianName;
                }
                set
                {
                    dianName = value;
                }
            }

            private string dianName;
            /// <summary>
            /// 路名
            /// </summary>
            public string LuMing
            {
                get
                {
                    return luMing;
                }
                set
                {
                    luMing = value;
                }
            }
            private string luMing;


            /// <summary>
            /// 条码号
            /// </summary>
            public string TiaoMaHao
            {
                get
                {
                    return tiaoMaHao;
                }
                set
                {
                    tiaoMaHao = value;
                }
            }

            private string tiaoMaHao;
            /// <summary>
            /// 品名
            /// </summary>
            public string PinMing
            {
                get
                {
                    return pinMing;
                }
                set
                {
                    pinMing = value;
                }
            }

            private string pinMing;
            /// <summary>
            /// 颜色
            /// </summary>
            public string YanSe
            {
                get
                {
                    return yanSe;
                }
                set
                {
                    yanSe = value;
                }
            }

            private string yanSe;
            /// <summary>
            /// 品牌
            /// </summary>
            public string BiaoPai
            {
                get
                {
                    return biaoPai;
                }
                set
                {
                    biaoPai = value;
                }
            }

            private string biaoPai;
            /// <summary>
            /// 衣架号
            /// </summary>
            public string JiaHao
            {
                get
                {
                    return jiaHao;
                }
                set
                {
                    jiaHao = value;
                }
            }

            private string jiaHao;
            /// <summary>
            /// 总件数
            /// </summary>
            public int ZongjianShu
            {
                get
                {
                    return zongjianShu;
                }
                set
                {
                    zongjianShu = value;
                }
            }

            /// <summary>
            /// Backing field of the only int property; it stays 0 when ZongjianShu is never set.
            /// </summary>
            private int zongjianShu;
            /// <summary>
            /// 收衣时间
            /// </summary>
            public string ShouYiTime
            {
                get
                {
                    return shouYiTime;
                }
                set
                {
                    shouYiTime = value;
                }
            }

            private string shouYiTime;
            /// <summary>
            /// 客户名
            /// </summary>
            public string KeHuName
            {
                get
                {
                    return keHuName;
                }
                set
                {
                    keHuName = value;
                }
            }

            private string keHuName;
            /// <summary>
            /// 客户手机号
            /// </summary>
            public string KeHuPhone
            {
                get
                {
                    return keHuPhone;
                }
                set
                {
                    keHuPhone = value;
                }
            }

            private string keHuPhone;
            /// <summary>
            /// 状态
            /// </summary>
            public string ZhuangTai
            {
                get
                {
                    return zhuangTai;
                }
                set
                {
                    zhuangTai = value;
                }
            }

            private string zhuangTai;


            /// <summary>
            /// 取衣时间
            /// </summary>
            public string QuYiTime
            {
                get
                {
                    return quYiTime;
                }
                set
                {
                    quYiTime = value;
                }
            }

            private string quYiTime;
        }
    }
}
