namespace UnityEngine.PostProcessing
{
    /// <summary>
    /// Holds the name passed in. dirty is a public flag that this class never sets.
    /// </summary>
    public sealed class GetSetAttribute : PropertyAttribute
    {
        public readonly string name;
        public bool dirty;

        public GetSetAttribute(string name)
        {
            this.name = name;
        }
	}


	/// <summary>
	/// Only stores a lower bound. Nothing here clamps the field.
	/// </summary>
	public sealed class MinAttribute : PropertyAttribute
    {
        public readonly float min;

        public MinAttribute(float min)
        {
            this.min = min;
        }
	}


	// Used to display colors as trackballs in the editor
	public sealed class TrackballAttribute : PropertyAttribute
    {
        /// <summary>
        /// Stores the method name as given.
        /// </summary>
        public readonly string method;

        public TrackballAttribute(string method)
        {
            this.method = method;
        }
	}


	// Used to group trackballs together in the editor
	public sealed class TrackballGroupAttribute : PropertyAttribute
    {
		/// <summary>
		/// A marker with no data.
		/// </summary>
		public TrackballGroupAttribute()
        {
		}
	}
}
