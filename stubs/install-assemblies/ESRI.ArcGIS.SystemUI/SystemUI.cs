// Stand-in for the GIS install's ESRI.ArcGIS.SystemUI assembly (see README: stubs/): the command
// interfaces that classes of the add-class wizard implement. Their members are read through the
// code model, not through these types, so none is declared here.
namespace ESRI.ArcGIS.SystemUI
{
    public interface ICommand
    {
    }

    public interface ITool
    {
    }
}
