/*
 * Lets the user pick one file, converts it to tab-separated text through MateReader, and writes
 * that text to a location chosen in a save dialog. Any exception raised along the way is shown as
 * a message box instead of being propagated.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace MateToText
{
    /// <summary>
    /// MainWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var reader = new MateReader();

            try
            {
                var ofdialog = new Microsoft.Win32.OpenFileDialog()
                {
                    FilterIndex = 1,
                    Filter = "マネーメイトファイル(.mate)|*.mate",
                    Title = "データを抽出したいマネーメイトファイルを選択してください"
                };

                // Cancelling returns early; the finally block still runs and re-enables the
                // button.
                if (ofdialog.ShowDialog() != true) return;

                // The file is parsed before the save dialog opens, so an unreadable file is
                // reported without asking for a destination.
                string tabText = reader.ReadText(ofdialog.FileName);

                var savedialog = new Microsoft.Win32.SaveFileDialog()
                {
                    FileName = "マネーメイトファイルから抽出されたテキスト",
                    FilterIndex = 1,
                    Filter = "タブ区切りテキスト(.txt)|*.txt",
                    Title = "保存場所を指定してください"
                };

                if (savedialog.ShowDialog() != true) return;

                xaBtn.IsEnabled = false;
                using (Stream stream = savedialog.OpenFile())
                {
                    // Encoding.UTF8 makes the writer emit a byte order mark, and disposing the
                    // writer also closes the stream.
                    using (var writer = new StreamWriter(stream, Encoding.UTF8))
                    {
                        writer.Write(tabText);
                    }
                }
                MessageBox.Show("完了しました。");
            }
            catch (Exception err)
            {
                MessageBox.Show(err.Message);
            }
            finally
            {
                xaBtn.IsEnabled = true;
            }
        }
    }
}
