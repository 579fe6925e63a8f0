using System.Runtime.Serialization;

namespace Brabefen.Cloud.Client
{
    /// <summary>
    /// DataContract type for Application/Client instance that is given access to the cloud platform
    /// </summary>
    [DataContract]
    public class ApplicationDTO
    {
        /// <summary>
        /// Defines the default value to use
        /// </summary>
        public static readonly ApplicationDTO Empty = new ApplicationDTO()
                                                          {
                                                              Name = null,
                                                              Company = null,
                                                              IsActive = false
                                                          };

        /// <summary>
        /// Gets or sets the internal application name
        /// </summary>
        [DataMember]
        public string Name { get; set; }

        /// <summary>
        /// Gets or the internal application company name
        /// </summary>
        [DataMember]
        public string Company { get; set; }

        /// <summary>
        /// Gets or sets a value to signify if the instance is presently able to submit requests
        /// </summary>
        [DataMember]
        public bool IsActive { get; set; }
        
        /// <summary>
        /// Defines an implicit string converter value to allow the string defined name to be returned when getting the value directly
        /// </summary>
        /// <param name="app">the application dto value</param>
        public static implicit operator string(ApplicationDTO app)
        {
            return app.Name;
        }

        /// <summary>
        /// Defines an overriden tostring value that implements the string type converter
        /// </summary>
        /// <returns>the string representation</returns>
        public override string ToString()
        {
            // Routed through the implicit conversion, so ToString returns Name, which may be null.
            return (string)this;
        }
    }
}
