using System.Runtime.Serialization;

namespace RennoLix.KINGSTAR.OpcUa.Server
{
    [DataContract(Namespace = "http://www.motion-server.example/")]
    public class KingstarServerConfiguration
    {
        /// <summary>
        /// Both the constructor and deserialization route through Initialize, because the data
        /// contract serializer does not call constructors.
        /// </summary>
        public KingstarServerConfiguration()
        {
            Initialize();
        }

        /// <summary>
        /// Initializes the object during deserialization.
        /// </summary>
        [OnDeserializing()]
        private void Initialize(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Sets private members to default values.
        /// </summary>
        private void Initialize()
        {
        }
    }
}
