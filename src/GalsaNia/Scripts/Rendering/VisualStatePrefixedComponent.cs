/*
 * A VisualStateComponent whose required and forbidden flag names all get Prefix in front once
 * Start has run.
 */
namespace GalsaNia.Scripts.Rendering
{
    public class VisualStatePrefixedComponent: VisualStateComponent
    {
        public string Prefix;
        
        public VisualStatePrefixedComponent() {}

        new public void Start()
        {
            base.Start();
            RequiredStateFlags = _Prefixed(RequiredStateFlags);
            ForbiddenStateFlags = _Prefixed(ForbiddenStateFlags);
        }

        /// <summary>
        /// Returns a new array: Prefix "door_" turns ["open"] into ["door_open"]. A null Prefix
        /// leaves the names unchanged.
        /// </summary>
        private string[] _Prefixed(string[] org)
        {
            string[] result = new string[org.Length];

            for(int i=0; i<org.Length; i++)
            {
                result[i] = Prefix + org[i];
            }

            return result;
        }
    }
}
