// Stand-in for the GIS install's ESRI.ArcGIS.AxControls assembly (see README: stubs/): the map
// and toolbar controls are plain blank controls here; nothing is rendered.
using System.Windows.Forms;

namespace ESRI.ArcGIS.Controls
{
    public class AxMapControl : UserControl
    {
    }

    public class AxToolbarControl : UserControl
    {
    }
}
