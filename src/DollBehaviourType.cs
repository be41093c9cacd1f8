/// <summary>
/// Enumerates four doll behaviour states: Relax, Defence, Fly and OnVehicle.
/// </summary>
public enum DollBehaviourType
{
    Relax,
    Defence,
    Fly,
    OnVehicle
}
