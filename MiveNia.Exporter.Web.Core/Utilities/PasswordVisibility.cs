using MudBlazor;

namespace MiveNia.Exporter.Web.Core.Utilities;

/// <summary>
/// Show/hide state of one password field: clicking the adornment switches between hidden and
/// plain text.
/// </summary>
public class PasswordVisibility
{
    private bool _visible;

    public string AdornmentIcon => _visible ? Icons.Material.Filled.Visibility : Icons.Material.Filled.VisibilityOff;

    public InputType InputType => _visible ? InputType.Text : InputType.Password;

    public void OnAdornmentClick()
    {
        _visible = !_visible;
    }
}
