using System;
using WFADuanXinMoKuai;

namespace DuanXinShiLi
{
    /// <summary>
    /// 短信示例: connects with the GSM modem or the gateway, sends one text and prints the result.
    ///   DuanXinShiLi.exe gsm 端口 波特率 号码 内容     e.g. gsm COM3 9600 13800000000 你好
    ///   DuanXinShiLi.exe mdp 账号 密码 号码,号码 内容  e.g. mdp demo 123456 13800000000,13900000000 你好
    /// The module's message boxes are printed and closed.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 5 || (args[0] != "gsm" && args[0] != "mdp"))
            {
                Console.Error.WriteLine("用法: DuanXinShiLi.exe gsm|mdp 端口或账号 波特率或密码 号码 内容");
                return 2;
            }
            DuanXinModal sender = args[0] == "gsm" ? (DuanXinModal)new GsmSend() : new MDPsend();
            string fail = "", sucess = "";
            bool connected = false;
            Dialogs.CloseEach((caption, text) => Console.WriteLine("[" + caption + "] " + text), () =>
            {
                connected = sender.DuanXinLianJie(args[1], args[2]);
                if (connected)
                {
                    sender.DuanXinFaSong(args[3], args[4], out fail, out sucess);
                    if (sender is MDPsend)
                    {
                        sender.DuanXinTiaoShu = ((MDPsend)sender).CheckPoint();
                    }
                }
            });
            Console.WriteLine(sender.Remark + (connected ? " 已连接" : " 连接失败"));
            Console.WriteLine("sucess: " + sucess);
            Console.WriteLine("fail: " + fail);
            Console.WriteLine("DuanXinTiaoShu: " + sender.DuanXinTiaoShu);
            return connected ? 0 : 1;
        }
    }
}
