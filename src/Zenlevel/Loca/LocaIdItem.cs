namespace Zenlevel.Loca
{
    /// <summary>
    /// One entry of the shared table; Value stays null until a file holding the id has loaded.
    /// </summary>
    public class LocaIdItem
    {
        public string Value;

        public bool HasValue()
        {
            return Value != null;
        }
    }
}
