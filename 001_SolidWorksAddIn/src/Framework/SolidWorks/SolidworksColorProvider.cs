using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Microsoft.Extensions.Logging;
using Brivodex.AddIn.Core.Framework.Config;
using Brivodex.AddIn.Core.Framework.Logging;
using SolidWorksAddIn.Properties;

namespace SolidWorksAddIn.Framework.SolidWorks
{
    /// <summary>
    /// Class to retrieve SolidWorks colors from Brivodex colors.
    /// </summary>
    public class SolidworksColorProvider
    {
        private readonly ILogger _logger;
        private const double DEFAULT_SPECULAR_LIGHT = 0.9;
        private const double DEFAULT_DIFFUSE_LIGHT = 0.8;
        private const double DEFAULT_AMBIENT_LIGHT = 0.8;
        private const double DEFAULT_SHININESS_LIGHT = 0.5;
        private const double DEFAULT_EMISSION_LIGHT = 1.0;
        private const double MAX_RGB_VALUE = 255;
        /// <summary>
        /// The order must stay diffuse, ambient, specular, shininess, because these fill slots 3 to
        /// 6 of every colour array.
        /// </summary>
        private static readonly double[] DefaultLightParameters =
        [
            DEFAULT_DIFFUSE_LIGHT,
            DEFAULT_AMBIENT_LIGHT,
            DEFAULT_SPECULAR_LIGHT,
            DEFAULT_SHININESS_LIGHT
        ];

        /// <summary>
        /// Colors for all the Brivodex features.
        /// </summary>
        private readonly IDictionary<FeatureColor, double[]> _swColors = new Dictionary<FeatureColor, double[]>
        {
            // Default color parameters for invisible features.
            { FeatureColor.Invisible, [0, 0, 0, 0, 0, 0, 0, 1, 0] },
            // Default solidworks colors for warning area detection, suggested body and repaired body.
            { FeatureColor.IssueArea, GetSwColorArray([220, 20, 60]) },
            { FeatureColor.RepairedBody, GetSwColorArray([0, 115, 255], 0.5) },
            { FeatureColor.OptimizationSuggestion, GetSwColorArray([0, 155, 80]) },
        };

        /// <summary>
        /// Initializes a new instance of a SolidworksColorProvider.
        /// </summary>
        /// <param name="settings">Settings with color configurations.</param>
        public SolidworksColorProvider(IAppSettings settings, ILogger logger)
        {
            _logger = logger;
            // Config overrides are applied once, here. Later changes to settings are not picked up
            // by this instance.
            LoadColorFromConfig(settings.Ui.FeatureColors.WarningArea, FeatureColor.IssueArea);
            LoadColorFromConfig(settings.Ui.FeatureColors.RepairedBody, FeatureColor.RepairedBody);
            LoadColorFromConfig(settings.Ui.FeatureColors.SuggestionBody, FeatureColor.OptimizationSuggestion);
        }

        private void LoadColorFromConfig(IColorConfig colorConfig, FeatureColor targetColor)
        {
            // A missing config or colour keeps the built-in default for that feature colour.
            if (colorConfig == null || colorConfig.Color == null)
            {
                return;
            }

            try
            {
                // The entry is replaced only when parsing succeeds. On a bad colour string the
                // default stays and an error is logged.
                _swColors[targetColor] = GetSwColorArray(colorConfig.Color, colorConfig.Transparency);
            }
            catch (Exception)
            {
                _logger.LogError(string.Format(ConstantResources.LogMessage_CouldNotParseColorFromConfig,
                    colorConfig.Color, colorConfig.Transparency),
                    MessageId.COULD_NOT_PARSE_COLOR_FROM_CONFIG);
            }
        }

        /// <summary>
        /// Retrieves a SolidWorks color array from a color in hex format and a transparency value.
        /// </summary>
        /// <param name="hexColor">Color in hex format</param>
        /// <param name="transparency">Transparency as value between 0 and 1.</param>
        /// <returns>SolidWorks color array</returns>
        private double[] GetSwColorArray(string hexColor, double transparency)
        {
            // Only R, G and B are used. Any alpha in the parsed colour is dropped, and
            // transparency comes from the separate parameter.
            var color = ColorTranslator.FromHtml(hexColor);
            var redValue = Convert.ToDouble(color.R);
            var greenValue = Convert.ToDouble(color.G);
            var blueValue = Convert.ToDouble(color.B);
            return GetSwColorArray([redValue, greenValue, blueValue], transparency);
        }

        /// <summary>
        /// Retrieves a SolidWorks color array from a an RGB color and a transparency value.
        /// </summary>
        /// <param name="rgbColors">Color as a list of RGB values.</param>
        /// <param name="transparency">Transparency as value between 0 and 1.</param>
        /// <returns>SolidWorks color array</returns>
        private static double[] GetSwColorArray(IReadOnlyList<double> rgbColors, double transparency = 0)
        {
            // Nine entries: R, G, B scaled to 0-1, the four light values, transparency, then
            // emission. E.g. [220, 20, 60] gives about 0.863, 0.078, 0.235.
            return [
                rgbColors[0] / MAX_RGB_VALUE, 
                rgbColors[1] / MAX_RGB_VALUE, 
                rgbColors[2] / MAX_RGB_VALUE,
                .. DefaultLightParameters,
                transparency,
                DEFAULT_EMISSION_LIGHT
            ];
        }

        /// <summary>
        /// Retrieves a SolidWorks color array, given an Brivodex color.
        /// </summary>
        /// <param name="color">Brivodex color </param>
        /// <returns>SolidWorks color array</returns>
        public double[] GetSolidWorksColor(FeatureColor color)
        {
            // Throws KeyNotFoundException for a FeatureColor without an entry. Only four colours
            // are defined.
            return _swColors[color];
        }
    }
}
