/// <summary>
/// Any object implementing this may be targeted by Go. This is a required interface to use Go.
/// </summary>
public interface IGenericProperty
{
	string propertyName { get; }
}
