/// <summary>
/// Selects which item list Window.Show fills: props, vehicles or dolls.
/// </summary>
public enum WindowType
{
    Props,
    Vehicles,
    Doll
}
