// Stand-in for the ALBELOR framework (not served by any registry): what a controller hands the host.
namespace ALBELOR.MUI.Controller;

using ALBELOR.UI.React;

public interface IController
{
    ControllerView Render();
}

public record ControllerView(VNode? Content, VNode? Header = null, VNode? Footer = null, VNode? Menu = null);
