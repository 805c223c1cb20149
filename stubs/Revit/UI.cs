// Stand-in for the CAD host's API (Autodesk.Revit.UI, .UI.Selection, .Attributes): the command
// interface, the UI application and document, the selection and the task dialog, with no windows.
// Not the host's code; only the members the add-in calls.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Cancelled = 1, Failed = -1, Succeeded = 0 }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) { Application = application; }

        public UIApplication Application { get; }
    }

    public class UIApplication
    {
        public UIApplication(Document document, Autodesk.Revit.DB.View activeView)
        {
            Application = document.Application;
            ActiveUIDocument = new UIDocument(document, activeView);
        }

        public ApplicationServices.Application Application { get; }
        public UIDocument ActiveUIDocument { get; }
    }

    public class UIDocument
    {
        internal UIDocument(Document document, Autodesk.Revit.DB.View activeView)
        {
            Document = document;
            ActiveGraphicalView = activeView;
        }

        public Document Document { get; }
        public Autodesk.Revit.DB.View ActiveGraphicalView { get; }
        public Selection.Selection Selection { get; } = new Selection.Selection();

        /// <summary>
        /// There is no window to redraw.
        /// </summary>
        public void RefreshActiveView()
        {
        }
    }

    public static class TaskDialog
    {
        /// <summary>
        /// No window: the dialog's title and text go to standard output.
        /// </summary>
        public static void Show(string title, string mainInstruction)
        {
            Console.WriteLine($"{title}: {mainInstruction}");
        }
    }
}

namespace Autodesk.Revit.UI.Selection
{
    public class Selection
    {
        private List<ElementId> ids = new List<ElementId>();

        public ICollection<ElementId> GetElementIds() => ids.ToList();

        public void SetElementIds(ICollection<ElementId> elementIds) { ids = elementIds.ToList(); }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual }

    public enum RegenerationOption { Manual }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegenerationAttribute : Attribute
    {
        public RegenerationAttribute(RegenerationOption option) { }
    }
}
