/// <summary>
/// Window implements this to relay a ScrollElement click as its ElementClick event.
/// </summary>
public interface IClickPerformable
{
	void PerformElementClick(ScrollElement element);
}
