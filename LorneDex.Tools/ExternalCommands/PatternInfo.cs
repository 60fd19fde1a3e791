/*
 * Collects every filled region in the document and pairs it with the family instance whose element
 * id is written in the region's type name, keeping only instances of the device family. Each entry
 * holds the region, that instance's id and the region's group id, and the dimension event groups
 * the list by instance id.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LorneDex.Tools.ExternalCommands
{
    public class PatternInfo
    {
        public FilledRegion Region { get; set; }
        public int BmaId { get; set; }
        public int GroupId { get; set; }

        /// <summary>
        /// Links each filled region to an item through the element id written after the first space
        /// of its type name.
        /// </summary>
        public static List<PatternInfo> CollectRegions(Document doc) 
        {
            var filter = new FilteredElementCollector(doc).OfClass(typeof(FilledRegion));
            var regions = filter.ToElements().ToList();

            List<PatternInfo> patternInfoList = new List<PatternInfo>();
            foreach (FilledRegion region in regions)
            {
                // Any failure (a name with no space, a non-numeric id, or an id that is not a
                // family instance) is swallowed, so that region is simply skipped.
                try
                {
                    var type = (FilledRegionType)doc.GetElement(region.GetTypeId());
                    char[] delimiterChars = { ' ' };
                    // Splitting into at most two parts keeps everything after the first space, so
                    // a type named "A 1234" yields "1234".
                    var deviceId = type.Name.Split(delimiterChars, 2)[1];
                    var bma = (FamilyInstance)doc.GetElement(new ElementId(int.Parse(deviceId)));
                    // Only items of the family "BMA360" are kept.
                    if (bma.Symbol.FamilyName == FamilyLoader.DeviceFamilyName)
                    {
                        PatternInfo patternInfo = new PatternInfo();
                        patternInfo.Region = region;
                        patternInfo.BmaId = bma.Id.IntegerValue;
                        patternInfo.GroupId = region.GroupId.IntegerValue;
                        patternInfoList.Add(patternInfo);
                    }
                }
                catch (Exception) { }
            }
            return patternInfoList;
        }
    }
}
