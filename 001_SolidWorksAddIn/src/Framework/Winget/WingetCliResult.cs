/*
 * Copies a finished shell command's output streams and decides success only by whether standard
 * error is empty.
 */
using Medallion.Shell;
using Microsoft.IdentityModel.Tokens;

namespace SolidWorksAddIn.Framework.Winget
{
    public class WingetCliResult
    {
        public string StandardOutput { get; set; }
        public string StandardError { get; set; }
        public bool Success { get; set; }

        public WingetCliResult(CommandResult commandResult)
        {
            this.StandardOutput = commandResult.StandardOutput;
            this.StandardError = commandResult.StandardError;
            // A nonzero exit code with empty standard error still counts as success.
            this.Success = commandResult.StandardError.IsNullOrEmpty();
        }
    }
}
