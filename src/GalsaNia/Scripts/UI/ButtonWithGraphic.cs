using UnityEngine.UI;

namespace GalsaNia.Scripts.UI
{
    // A button of a layout that carries its own graphic (the newsletter's call to action).
    public class ButtonWithGraphic : Button
    {
    }
}
