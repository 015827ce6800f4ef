using System.Collections.Generic;
using System.Windows.Media;

namespace KScope
{
    /// <summary>
    /// Palette for plotted log variables; GetBrightColor wraps the index, so seven colours repeat
    /// cyclically and an index of 7 gets the first colour again.
    /// </summary>
    internal static class ColorProvider
    {
        /// <summary>
        /// Cor de plotagem da variável de log.
        /// </summary>
        private static readonly List<Color> brightColors = new List<Color>
        {
            new Color() { A = 255, R = 253, G =   2, B = 108 },
            new Color() { A = 255, R =  254, G =  204, B = 10},

            new Color() { A = 255, R =  63, G =  72, B = 204 },

            new Color() {A = 255, R = 105, G = 211, B = 185},
            new Color() {A = 255, R = 185, G = 124, B = 70},
            new Color() {A = 255, R = 254, G = 159, B =  44},

            new Color() { A = 255, R = 165, G = 165, B = 165 },
        };

        /// <summary>
        /// Seleciona uma cor para cada log
        /// </summary>
        /// <param name="index">Identificador do log</param>
        public static Color GetBrightColor(int index) => brightColors[index % brightColors.Count];
    }
}
