/*
 * Builds the list of patterns from a text file next to the assembly, in two passes over the same
 * file. The first pass reads the size and pattern table: rows are grouped into Pattern objects by
 * pattern index, and every size is also indexed by its reference. The second pass reads the beam
 * config table, colors each beam and attaches it to the size with a matching reference. The order
 * matters, because beam rows can only be placed once every size is known. Any exception is shown
 * in a message box, and the patterns built up to that point are still returned.
 */
using LorneDex.Windows.Helpers;
using LorneDex.Windows.Models;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Data.Common;
using System.Windows;

namespace LorneDex.Windows.Factory
{
    public class BmaFactory
    {
        /// <summary>
        /// Marker lines handed to DataParser as StartLine and EndLine to select the size and
        /// pattern section of the source file.
        /// </summary>
        private static string _patternTableStart = "SIZE AND PATTERN TABLE - START";
        private static string _patternTableEnd = "SIZE AND PATTERN TABLE - END";

        private static string _beamTableStart = "BEAM CONFIG TABLE - START";
        private static string _beamTableEnd = "BEAM CONFIG TABLE - END";

        /// <summary>
        /// A relative path, combined with GenericHelper.GetAssemblyDirectory below rather than with
        /// the working directory.
        /// </summary>
        private static string _sourceFileName = @"DataSource\BMA360BeamDefinition.txt";

        public static List<Pattern> GetPatterns()
        {
            // Keyed by pattern index, so several table rows that share column 2 merge into a
            // single Pattern.
            Dictionary<int, Pattern> patterns = new Dictionary<int, Pattern>();

            try
            {
                string sourceDirectory = GenericHelper.GetAssemblyDirectory();
                string sourceFile = Path.Combine(sourceDirectory, _sourceFileName);

                DataParser patternParser = new DataParser(sourceFile)
                {
                    StartLine = _patternTableStart,
                    EndLine = _patternTableEnd
                };

                patternParser.Parse();                
                DataTable dataTable = patternParser.Table;

                Dictionary<int, SizeInfo> sizes = new Dictionary<int, SizeInfo>();

                foreach (DataRow row in dataTable.Rows)
                {
                    #region Add Pattern

                    Pattern pattern;
                    // The first row for a pattern index creates the Pattern and takes its name
                    // from column 1. Later rows with the same index reuse it, and their column 1
                    // is ignored.
                    int ptnIndex = row[2].ToInt();

                    if (!patterns.ContainsKey(ptnIndex))
                    {
                        pattern = new Pattern();
                        pattern.Name = row[1].ToString();
                        pattern.Index = row[2].ToInt();
                        pattern.Sizes = new List<Common.Interfaces.ISizeInfo>();
                        patterns.Add(ptnIndex, pattern);
                    }

                    pattern = patterns[ptnIndex];

                    #endregion

                    // Each row of the pattern table becomes exactly one SizeInfo, appended to its
                    // pattern.
                    SizeInfo sizeInfo = new SizeInfo()
                    {
                        Reference = row[0].ToInt(),
                        Name = row[3].ToString(),
                        SizeReference = row[4].ToInt(),
                        Index = row[5].ToInt(),
                        BeamCount = row[6].ToInt(),
                        RefHeight = row[7].ToInt(),
                        CoverageX = row[8].ToInt(),
                        CoverageY = row[9].ToInt(),
                        CenterX = row[10].ToDouble(),
                        CenterY = row[11].ToDouble(),
                        Version = row[12].ToInt(),
                        Beams = new List<Common.Interfaces.IBeamConfig>()
                    };

                    pattern.Sizes.Add(sizeInfo);
                    // Add throws on a repeated reference in column 0. The catch below then stops
                    // all further loading, so later rows and the whole beam table are skipped.
                    sizes.Add(sizeInfo.Reference, sizeInfo);
                }
                
                DataParser beamParser = new DataParser(sourceFile)
                {
                    StartLine = _beamTableStart,
                    EndLine = _beamTableEnd
                };

                beamParser.Parse();
                foreach (DataRow row in beamParser.Table.Rows)
                {
                    int sizeRefNo = row[0].ToInt();
                    // Column 0 of the beam table must match a size reference from the first pass.
                    // An unknown reference throws KeyNotFoundException, and every beam after it is
                    // left unloaded.
                    SizeInfo sizeInfo = sizes[sizeRefNo];

                    BeamConfig beamConfig = new BeamConfig()
                    {
                        Index = row[1].ToInt(),
                        Order = row[2].ToInt(),
                        StartAngle = row[3].ToDouble(),
                        CentralAngle = row[4].ToDouble(),
                        Radius = row[5].ToDouble(),
                        RectX1 = row[6].ToDouble(),
                        RectY1 =  row[7].ToDouble(),
                        RectX2 = row[8].ToDouble(),
                        RectY2 = row[9].ToDouble(),
                        NumX = row[10].ToDouble(),
                        NumY = row[11].ToDouble(),

                        Para = row[12].ToInt(),
                        Pare = row[13].ToInt(),
                        Parb = row[14].ToInt(),
                        Use = row[15].ToInt()
                    };

                    // The color is set before the beam is added, so every stored beam already
                    // carries the color chosen from its Index.
                    Decorator.ColorDecorator colorDecorator = new Decorator.ColorDecorator(beamConfig);
                    colorDecorator.SetColor();

                    sizeInfo.Beams.Add(beamConfig);
                }
            }
            catch (Exception ex)
            {
                // Reached on a missing file, text that won't parse as a number, or a bad
                // reference. The method goes on and returns whatever was built, which may be
                // partial or empty.
                MessageBox.Show(ex.Message, "LorneDex");
            }

            return patterns.Values.ToList();
        }
    }
}
