// Stand-in for the GIS install's ESRI.ArcGIS.SystemUI assembly (see README: stubs/): the command
// interfaces that classes of the add-class wizard implement.
namespace ESRI.ArcGIS.SystemUI
{
    public interface ICommand
    {
        string Name { get; }
        string Caption { get; }
        bool Enabled { get; }
        void OnCreate(object hook);
        void OnClick();
    }

    public interface ITool
    {
        void OnMouseDown(int button, int shift, int x, int y);
        void OnMouseUp(int button, int shift, int x, int y);
        bool Deactivate();
    }
}
