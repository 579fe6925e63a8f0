/*
 * Extends the file model with a version string and its own text form; the base constructor runs
 * the base Reset, leaving Version null.
 */
using System;
using System.Runtime.Serialization;

namespace Brabefen.Cloud.Core.Server.Models
{
    [DataContract]
    public class CloudFileVersion : CloudFile
    {
        #region Private Members

        private String _version;

        #endregion

        #region Public Members

        [DataMember]
        public String Version
        {
            get { return _version; }
            set { _version = value; }
        }

        #endregion

        public void Reset()
        {
            base.Reset();
            _version = null;
        }

        /// <summary>
        /// Version prints before size: Id "a1", Name "b.txt", size 10, Version "3" gives
        /// "&lt;resource type&gt; a1 (b.txt) Version 3 (size 10 bytes)".
        /// </summary>
        public static implicit operator String(CloudFileVersion file)
        {
            return String.Format(
                "{0} {1} Version {3} (size {2} bytes)",
                file.ResourceType,
                file.Id + ((file.Name != file.Id) ? " (" + file.Name + ")" : String.Empty),
                file.Size,
                file.Version);
        }

        /// <summary>
        /// The cast binds to this class's operator, not the base one, because this is typed as
        /// CloudFileVersion.
        /// </summary>
        public override String ToString()
        {
            return (String) this;
        }

    }
}
