/*
 * Tests the GSM modem sender (GsmSend) and the gateway sender (MDPsend) against files in a
 * temporary folder made for each test, which both environment variables point to. The ports file
 * lists the ports with a modem, inbox holds stored messages, accounts holds gateway logins with
 * their points, and sent messages are read back from outbox. DuanXinModal and MDPsend keep their
 * connection state in static members, so the constructor resets them and the assembly attribute
 * stops tests from running in parallel and seeing each other's state. Run closes every message box
 * a call raises and keeps its text, so tests assert on exactly what the user would be shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DuanXinShiLi;
using WFADuanXinMoKuai;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WFADuanXinMoKuai.Tests
{
    /// <summary>
    /// Each test gets its own stand-in folders (SMS_MODEM_DIR and MDP_GATEWAY_DIR, see stubs/) and
    /// starts with the senders' shared settings cleared.
    /// </summary>
    public class SendersTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name gives every test instance its own folder; Dispose deletes it with
        /// everything in it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "duanxin-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Message box texts in the order they appeared.
        /// </summary>
        private readonly List<string> said = new List<string>();

        public SendersTests()
        {
            Directory.CreateDirectory(folder);
            // Only COM3 is listed, so connecting on any other port fails, as the COM4 attempt
            // shows.
            File.WriteAllText(Path.Combine(folder, "ports"), "COM3\n");
            // Tab-separated index, flag, number and text; receiving with "0" returns the first
            // line and "1" the second, with the flag column left out of the result.
            File.WriteAllText(Path.Combine(folder, "inbox"), "1\t0\t13700000000\t明天取衣\n2\t1\t13600000000\t已收到\n");
            // demo has 100 points and poor has 1, so poor cannot pay for two messages at one point
            // each.
            File.WriteAllText(Path.Combine(folder, "accounts"), "demo 123456 100 ok\npoor 123456 1 ok\n");
            Environment.SetEnvironmentVariable("SMS_MODEM_DIR", folder);
            Environment.SetEnvironmentVariable("MDP_GATEWAY_DIR", folder);
            // These statics are shared by every sender instance, so a connection left by an
            // earlier test would otherwise carry over.
            DuanXinModal.IsReady = false;
            DuanXinModal.UserNameOrCom1 = null;
            DuanXinModal.PwdOrBTL = null;
            MDPsend.IsOnline = false;
            MDPsend.MDPHandle = 0;
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        /// <summary>Runs a call, closing its message boxes and keeping their texts in said.</summary>
        private void Run(Action call)
        {
            Dialogs.CloseEach((caption, text) => said.Add(text), call);
        }

        private string[] Outbox()
        {
            string outbox = Path.Combine(folder, "outbox");
            // A missing outbox means nothing was sent, so it is returned as an empty array.
            return File.Exists(outbox) ? File.ReadAllLines(outbox) : new string[0];
        }

        [Fact]
        public void GsmConnectsOnlyOnAPortWithAModem()
        {
            GsmSend gsm = new GsmSend();

            Assert.True(gsm.DuanXinLianJie("COM3", "9600"));
            Assert.True(DuanXinModal.IsReady);
            Assert.Equal("COM3", DuanXinModal.UserNameOrCom1);
            // A failed connect also clears the IsReady flag set by the successful COM3 connect
            // above it.
            Assert.False(gsm.DuanXinLianJie("COM4", "9600"));
            Assert.False(DuanXinModal.IsReady);
        }

        [Fact]
        public void GsmSendPutsTheTextInTheOutbox()
        {
            GsmSend gsm = new GsmSend();
            string fail = null, sucess = null;
            gsm.DuanXinLianJie("COM3", "9600");

            Run(() => gsm.DuanXinFaSong("13800000000", "您的衣服已洗好", out fail, out sucess));

            // Each sent message is one outbox line: number, tab, text.
            Assert.Equal(new[] { "13800000000\t您的衣服已洗好" }, Outbox());
            Assert.Equal("13800000000", sucess);
            // fail is an empty string, not null, when every number succeeds.
            Assert.Equal("", fail);
            Assert.Equal(new[] { "短信发送成功！" }, said);
        }

        [Fact]
        public void GsmSendConnectsAgainWithTheStoredPortAndReportsARefusedNumber()
        {
            GsmSend gsm = new GsmSend();
            string fail = null, sucess = null;
            gsm.DuanXinLianJie("COM3", "9600");
            // Clearing IsReady while COM3 stays stored makes the send reconnect with the stored
            // port, which is why IsReady is true again afterwards.
            DuanXinModal.IsReady = false;

            Run(() => gsm.DuanXinFaSong("13800000000", "取衣", out fail, out sucess));
            Assert.True(DuanXinModal.IsReady);
            Assert.Equal("13800000000", sucess);
            // A number that is not all digits is refused: it goes to fail, nothing is written, and
            // no second success box is shown.
            Run(() => gsm.DuanXinFaSong("取衣人", "取衣", out fail, out sucess));

            Assert.Equal("取衣人", fail);
            Assert.Equal("", sucess);
            Assert.Equal(new[] { "13800000000\t取衣" }, Outbox());
            Assert.Equal(new[] { "短信发送成功！" }, said);
        }

        [Fact]
        public void GsmSendWithoutAStoredPortAsksToConnect()
        {
            string fail = null, sucess = null;

            // The constructor cleared UserNameOrCom1, so with no stored port the send only shows
            // the connect prompt, leaves both outs empty and writes nothing.
            Run(() => new GsmSend().DuanXinFaSong("13800000000", "取衣", out fail, out sucess));

            Assert.Equal(new[] { "请先进行连接！" }, said);
            Assert.Equal("", fail);
            Assert.Equal("", sucess);
            Assert.Empty(Outbox());
        }

        [Fact]
        public void GsmReceivesAndDeletesStoredMessages()
        {
            GsmSend gsm = new GsmSend();
            string content;
            gsm.DuanXinLianJie("COM3", "9600");

            // The same text is also kept in ServiceSmsstr, and each returned message ends with a
            // newline.
            Assert.True(gsm.Sms_ReceiveNote("0", out content));
            Assert.Equal("1\t13700000000\t明天取衣\n", content);
            Assert.Equal(content, gsm.ServiceSmsstr);
            Assert.True(gsm.Sms_DeleteNote("1"));
            // The second delete of index 1 returns false because the message is already gone;
            // reading flag 0 then gives an empty string.
            Assert.False(gsm.Sms_DeleteNote("1"));
            gsm.Sms_ReceiveNote("0", out content);
            Assert.Equal("", content);
            gsm.Sms_ReceiveNote("1", out content);
            Assert.Equal("2\t13600000000\t已收到\n", content);
        }

        [Fact]
        public void GatewayLoginGivesTheAccountsPointsAndAWrongPasswordIsRefused()
        {
            MDPsend mdp = new MDPsend();
            bool loggedIn = false;

            Assert.True(mdp.DuanXinLianJie("demo", "123456"));
            Assert.True(DuanXinModal.IsReady);
            // Login puts the account's points, as a string, in DuanXinTiaoShu.
            Assert.Equal("100", mdp.DuanXinTiaoShu);
            // Logging out first makes the wrong-password attempt a fresh login.
            mdp.ExitLink();
            Run(() => loggedIn = mdp.DuanXinLianJie("demo", "654321"));

            Assert.False(loggedIn);
            Assert.False(DuanXinModal.IsReady);
            Assert.Equal(new[] { "密码有误 请核实！" }, said);
        }

        [Fact]
        public void GatewaySendDeliversToEveryNumberForOnePointEach()
        {
            MDPsend mdp = new MDPsend();
            string fail = null, sucess = null;
            mdp.DuanXinLianJie("demo", "123456");

            // Each comma-separated number gets its own outbox line of account, extension, send
            // time, number and text; extension and time are empty here. At one point per number,
            // 100 becomes 98, and the whole batch shows a single success box.
            Run(() => mdp.DuanXinFaSong("13800000000,13900000000", "取衣", out fail, out sucess));

            Assert.Equal("13800000000,13900000000", sucess);
            Assert.Equal("", fail);
            Assert.Equal(new[] { "demo\t\t\t13800000000\t取衣", "demo\t\t\t13900000000\t取衣" }, Outbox());
            Assert.Equal("98", mdp.CheckPoint());
            Assert.Equal(new[] { "短信发送成功!" }, said);
        }

        [Fact]
        public void GatewaySendIsRetriedOnceAfterAFreshLogin()
        {
            MDPsend mdp = new MDPsend();
            string fail = null, sucess = null;
            mdp.DuanXinLianJie("demo", "123456");
            // Ending the session through the stored handle makes the first send fail; the sender
            // logs in again and retries once, giving one outbox line and one success box.
            MDPsend.SkLogout(MDPsend.MDPHandle);

            Run(() => mdp.DuanXinFaSong("13800000000", "取衣", out fail, out sucess));

            Assert.Equal("13800000000", sucess);
            Assert.Single(Outbox());
            Assert.Equal(new[] { "短信发送成功!" }, said);
        }

        [Fact]
        public void GatewaySendWithoutEnoughPointsFailsTwiceAndDeliversNothing()
        {
            MDPsend mdp = new MDPsend();
            string fail = null, sucess = null;
            mdp.DuanXinLianJie("poor", "123456");

            // With 1 point for two numbers, the send and its retry both fail, so the
            // insufficient-fees box shows twice, both numbers land in fail and neither is
            // delivered.
            Run(() => mdp.DuanXinFaSong("13800000000,13900000000", "取衣", out fail, out sucess));

            Assert.Equal("13800000000,13900000000", fail);
            Assert.Equal("", sucess);
            Assert.Empty(Outbox());
            Assert.Equal(new[] { "费用不足 请核实！", "费用不足 请核实！" }, said);
        }

        [Fact]
        public void GatewaySendsWithAnExtensionNumberAndListsTheRefusedNumbers()
        {
            MDPsend mdp = new MDPsend();
            string failList = null;
            mdp.DuanXinLianJie("demo", "123456");

            Run(() =>
            {
                // SenMessage fills the extension and send-time columns of its outbox line.
                mdp.SenMessage(101, "2026-12-15 09:00:00", "8001", "13800000000", "取衣");
                // GetFailList sends to each valid number with no extension or time and returns
                // only the refused numbers; each call shows a success box carrying status code 0.
                failList = mdp.GetFailList(101, "", "13900000000,取衣人", "取衣");
            });

            Assert.Equal("取衣人", failList);
            Assert.Equal(new[] { "demo\t8001\t2026-12-15 09:00:00\t13800000000\t取衣", "demo\t\t\t13900000000\t取衣" }, Outbox());
            Assert.Equal(new[] { "短信发送成功!返回状态码是：0!", "短信发送成功!返回状态码是：0!" }, said);
        }

        [Fact]
        public void GatewaySessionKeepsAliveUntilLogoutAndClose()
        {
            MDPsend mdp = new MDPsend();
            mdp.DuanXinLianJie("demo", "123456");

            // Keeping a live session alive shows nothing and costs no points.
            Run(mdp.KeepLink);
            Assert.Empty(said);
            Assert.Equal("100", mdp.CheckPoint());
            mdp.ExitLink();
            Assert.False(MDPsend.IsOnline);
            // After ExitLink, CheckPoint returns "-2" instead of the balance, and KeepLink shows
            // the not-online box.
            Assert.Equal("-2", mdp.CheckPoint());
            Run(mdp.KeepLink);
            Assert.Equal(new[] { "不在线!" }, said);
            // The handle is saved before CloseSk, which resets MDPHandle to 0; a non-zero result
            // from SkSetTimeout on the old handle shows it was released.
            int handle = MDPsend.MDPHandle;
            mdp.CloseSk();
            Assert.Equal(0, MDPsend.MDPHandle);
            Assert.NotEqual(0, MDPsend.SkSetTimeout(handle, 5000));
        }
    }
}
