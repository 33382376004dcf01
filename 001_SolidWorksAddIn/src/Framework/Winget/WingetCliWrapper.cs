/*
 * Runs the winget executable with fixed argument strings to list or upgrade one package. It logs
 * any standard-error text and returns each run as a WingetCliResult.
 */
using System;
using System.Threading.Tasks;
using Brivodex.AddIn.Core.Framework.Updater;
using Medallion.Shell;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;

namespace SolidWorksAddIn.Framework.Winget
{
    public class WingetCliWrapper
    {
        private readonly ILogger _logger;
        private readonly string _wingetExe;
        private readonly string _listArgs;
        private readonly string _upgradeArgs;
        private readonly int _timeout;

        /// <summary>
        /// The defaults target the Brivodex.BrivodexSOLIDWORKSPlugin package id. The timeout is in
        /// milliseconds and is passed only to the list call.
        /// </summary>
        public WingetCliWrapper(ILogger logger, string wingetExe = "winget.exe", string listArgs = "list --accept-source-agreements " + VersionUtils.PACKAGE_ID,
            string upgradeArgs = "upgrade --accept-source-agreements --accept-package-agreements --id " + VersionUtils.PACKAGE_ID, int timeout = 8000)
        {
            _logger = logger;
            _wingetExe = wingetExe;
            _listArgs = listArgs;
            _upgradeArgs = upgradeArgs;
            _timeout = timeout;
        }


        public async Task<WingetCliResult> WingetList()
        {
            var result = Command.Run(
                _wingetExe,
                _listArgs.Split(' '),
                options => options.Timeout(TimeSpan.FromMilliseconds(_timeout))
            ).Result;
            // Error text is only logged here. The result is returned either way, and callers check
            // Success.
            if (!result.StandardError.IsNullOrEmpty())
            {
                _logger.LogError($"Error while calling winget list: {result}");
            }

            return new WingetCliResult(result);
        }

        public async Task<WingetCliResult> WingetUpdate()
        {
            var result = Command.Run(
                _wingetExe,
                _upgradeArgs.Split(' '),
                options => { }
            ).Result;
            if (!result.StandardError.IsNullOrEmpty())
            {
                _logger.LogError($"Error while calling winget upgrade: {result}");
            }

            return new WingetCliResult(result);
        }
    }
}
