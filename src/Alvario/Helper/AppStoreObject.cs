namespace Alvario.Helper
{
    /// <summary>
    /// The store the game was installed from, named as the Alvario servers expect it.
    /// </summary>
    public class AppStoreObject
    {
        public AppStoreObject(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
