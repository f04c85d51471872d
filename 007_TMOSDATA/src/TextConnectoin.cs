/*
 * Shows a dialog that edits the database account held by DBSetting and then passes the window to
 * the Enter callback. The four boxes are filled from DBSetting.GetSetting(). OK validates the
 * port, writes all four values back and calls SaveSetting before Enter runs, so the callback sees
 * the saved values. The button stays disabled while Enter is awaited.
 */
using AlveTix;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace TMOS_DATA
{
    /// <summary>
    /// 测试连接：the database account (server, port, user, password); Enter saves it and runs
    /// Enter, which reloads the BLL over the new connection and closes the window.
    /// </summary>
    public class TextConnectoin : Window
    {
        /// <summary>
        /// Set by the owner before the window is shown; if it is null, OK only saves the setting.
        /// </summary>
        public Func<TextConnectoin, Task> Enter { get; set; }

        public TextConnectoin()
        {
            Title = QuariLor.FormatHelper.GetWord("TestConnection");
            Width = 320;
            // The width is fixed, and the height follows the stacked fields.
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var setting = DBSetting.GetSetting();
            var server = new TextBox { Text = setting.Server, Margin = new Thickness(4) };
            var port = new TextBox { Text = setting.Port.ToString(), Margin = new Thickness(4) };
            var user = new TextBox { Text = setting.UserID, Margin = new Thickness(4) };
            var password = new PasswordBox { Password = setting.PassWord, Margin = new Thickness(4) };
            var enter = new Button { Content = QuariLor.FormatHelper.GetWord("OK"), Margin = new Thickness(4), Padding = new Thickness(12, 2, 12, 2), HorizontalAlignment = HorizontalAlignment.Right, IsDefault = true };
            enter.Click += async (s, e) =>
            {
                // A non-numeric port such as "33o6" stops here before any field is written, so the
                // stored setting stays unchanged.
                if (!int.TryParse(port.Text, out int p))
                {
                    MessageBox.Show(QuariLor.FormatHelper.GetWord("PleaseInputCorrectValue"));
                    return;
                }
                setting.Server = server.Text;
                setting.Port = p;
                setting.UserID = user.Text;
                setting.PassWord = password.Password;
                setting.SaveSetting();
                // Disabled while awaiting, so repeated clicks or Enter presses cannot start the
                // callback twice at once.
                enter.IsEnabled = false;
                if (Enter != null)
                    await Enter(this);
                enter.IsEnabled = true;
            };
            var panel = new StackPanel { Margin = new Thickness(4) };
            // Each field's label comes from FormatHelper.GetWord with the field's key and is
            // placed above its box.
            foreach (var (label, box) in new (string, Control)[] { ("Server", server), ("Port", port), ("UserID", user), ("PassWord", password) })
            {
                panel.Children.Add(new TextBlock { Text = QuariLor.FormatHelper.GetWord(label), Margin = new Thickness(4, 4, 4, 0) });
                panel.Children.Add(box);
            }
            panel.Children.Add(enter);
            Content = panel;
        }
    }
}
