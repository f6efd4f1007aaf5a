/*
 * Declares the label data set's two tables as nested DataTable subclasses whose constructors add
 * every column, naming each table through the base constructor.
 */
using System.Data;

namespace WFA条码机打印
{
    /// <summary>
    /// 条码打印数据集. TiaoMaPrint fills the tables by column position, so the column order below
    /// is the order of the label fields.
    /// </summary>
    public class DataSet1 : DataSet
    {
        public class tiaomaDaYinDataTable : DataTable
        {
            public tiaomaDaYinDataTable() : base("tiaomaDaYin")
            {
                foreach (string name in new string[] { "DianName", "LuMing", "TiaoMaHao", "PinMing", "YanSe", "BiaoPai", "JiaHao" })
                {
                    Columns.Add(name);
                }
                // ZongjianShu is the only typed column, so its values must convert to int; adding
                // it between the two loops keeps it eighth, after JiaHao.
                Columns.Add("ZongjianShu", typeof(int));
                foreach (string name in new string[] { "ShouYiTime", "KeHuName", "KeHuPhone", "ZhuangTai", "QuYiTime" })
                {
                    Columns.Add(name);
                }
            }
        }

        public class dqTiaoMaDaYinDataTable : DataTable
        {
            public dqTiaoMaDaYinDataTable() : base("dqTiaoMaDaYin")
            {
                // Nine string columns in the same order the tests see DQTiaoMaModal fields
                // printed.
                foreach (string name in new string[] { "TiaoMaHao", "LuMing", "YiWuMing", "Money", "UserName", "Phone", "QuYu", "YiJiaHao", "ZhuangTai" })
                {
                    Columns.Add(name);
                }
            }
        }
    }
}
