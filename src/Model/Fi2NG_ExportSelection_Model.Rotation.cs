using System;
using System.Globalization;
using Autodesk.Revit.DB;
using Fi2NG.Model.Classes;

namespace Fi2NG.Model
{
    partial class Fi2NG_ExportSelection_Model
    {
        /// <summary>
        /// Shows the rotation the export applies for the chosen options. ByRegionView's rotation
        /// depends on each region's view, so the text says so.
        /// </summary>
        public void update_rotation()
        {
            if (orientation_byregionview)
            {
                xmlrotation = "per view";
            }
            else
            {
                ExportOptions.ExportOrientation orientation = orientation_projectnorth ? ExportOptions.ExportOrientation.ProjectNorth : ExportOptions.ExportOrientation.Internal;
                double degrees = export_rotation(ConfigurationManager.doc, orientation, null) * 180.0 / Math.PI;
                xmlrotation = Math.Round(degrees, 2).ToString(CultureInfo.InvariantCulture);
            }
            RaisePropertyChanged("XMLRotation");
        }

        /// <summary>
        /// The rotation rule of the export, in radians counterclockwise about the origin:
        /// Internal 0; ProjectNorth the project's angle to true north (as the internal-to-shared
        /// transform turns points); ByRegionView minus the angle of the region view's right
        /// direction, so that view's right becomes +X. view is only read for ByRegionView.
        /// </summary>
        public static double export_rotation(Document doc, ExportOptions.ExportOrientation orientation, Autodesk.Revit.DB.View view)
        {
            switch (orientation)
            {
                case ExportOptions.ExportOrientation.ProjectNorth:
                    return doc.ActiveProjectLocation.GetProjectPosition(XYZ.Zero).Angle;
                case ExportOptions.ExportOrientation.ByRegionView:
                    return -Math.Atan2(view.RightDirection.Y, view.RightDirection.X);
                default:
                    return 0;
            }
        }
    }
}
