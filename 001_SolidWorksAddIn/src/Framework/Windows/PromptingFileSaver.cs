/*
 * Asks the user for a path with a save dialog, prefilled with the given name and filtered by the
 * given extension, then writes the text there.
 */
using System.IO;
using Microsoft.Win32;

namespace SolidWorksAddIn.Framework.Windows
{
    public class PromptingFileSaver
    {
        public void Save(string fileName, string content, string extension)
        {
            var saveFileDialog = new SaveFileDialog()
            {
                Filter = $"Text Files(*.{extension})|*.{extension}|All(*.*)|*",
                FileName = fileName
            };

            var result = saveFileDialog.ShowDialog();

            // ShowDialog returns a nullable bool, and on cancel nothing is written.
            if (result == true)
            {
                File.WriteAllText(saveFileDialog.FileName, content);
            }
        }
    }
}
