/// <summary>
/// An empty class: it declares no fields, methods or state of its own.
/// </summary>
public class LanguagesConfigurationHandler
{
}
