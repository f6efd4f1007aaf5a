using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace DuanXinShiLi
{
    /// <summary>
    /// Runs a call of the SMS module and closes each message box it opens, handing on the box's
    /// caption and text, so that the call does not wait for a user. Under Mono the text of a
    /// message box is its field msgbox_text.
    /// </summary>
    public static class Dialogs
    {
        public static void CloseEach(Action<string, string> said, Action call)
        {
            using (Timer timer = new Timer { Interval = 50 })
            {
                timer.Tick += delegate
                {
                    foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToArray())
                    {
                        FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                        said(dialog.Text, text == null ? "" : (string)text.GetValue(dialog));
                        dialog.Close();
                    }
                };
                timer.Start();
                call();
            }
        }
    }
}
