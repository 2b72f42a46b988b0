using System.Collections.Generic;
using System.Linq;
using System.Reflection;




#if ANDROID
namespace ZalvoVex
#else
namespace PelnoVik
#endif
{
    /// <summary>
    /// A class implementing snapshot data recording and restoration
    /// </summary>
    public class Snapshotable
    {
        private Dictionary<string,object> snapshot;

        /// <summary>
        /// Capture the values of all public properties of this object and store them as a snapshot.
        /// The previously take snapshot is discarded in the process.
        /// </summary>
        public void TakeSnapshot()
        {
            snapshot = new Dictionary<string, object>();
            foreach (var pi in this.GetType().GetProperties().Where(pi => pi.GetSetMethod() != null))
            {
                snapshot.Add(pi.Name, pi.GetValue(this, null));
            }
        }

        /// <summary>
        /// Revert the object to its previous snapshot
        /// </summary>
        public void RevertToSnapshot()
        {
            if (snapshot == null) throw new System.ApplicationException("Method TakeSnapshot has never been called!");
            foreach (KeyValuePair<string, object> j in snapshot)
            {
                PropertyInfo pi = this.GetType().GetProperty(j.Key);
                pi.SetValue(this, j.Value);
            }
        }
    }
}
