/// <summary>
/// Lists the filter choices, with None as the zero default.
/// </summary>
public enum FilterType
{
    None,
    Lens,
    UV
}
