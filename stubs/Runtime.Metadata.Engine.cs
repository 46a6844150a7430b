// Stand-in for the VALRELIO platform's metadata engine (VALRELIO.Runtime.Metadata.Engine): an in-memory engine that
// holds the root objects added to it, as the designer's loaded metadata project would.
using System.Collections.Generic;

using VALRELIO.Runtime.Metadata.Model;
using VALRELIO.Runtime.Metadata.Model.BizForm;

namespace VALRELIO.Runtime.Metadata.Engine
{
    public interface IMetadataEngine
    {
        T GetObject<T>(string fullName);
    }

    public class MetadataEngine : IMetadataEngine
    {
        private readonly Dictionary<string, IRootMetadataObject> _objects = new Dictionary<string, IRootMetadataObject>();

        /// <summary>
        /// Holds the object under its full name; a form gets this engine as its Engine.
        /// </summary>
        public void Add(IRootMetadataObject rootObject)
        {
            _objects[rootObject.FullName] = rootObject;

            BizFormInfo bizForm = rootObject as BizFormInfo;
            if (bizForm != null)
            {
                bizForm.Engine = this;
            }
        }

        /// <summary>
        /// The object of that full name when it is a T, else null.
        /// </summary>
        public T GetObject<T>(string fullName)
        {
            IRootMetadataObject rootObject;
            if (_objects.TryGetValue(fullName, out rootObject) && rootObject is T)
            {
                return (T)rootObject;
            }

            return default(T);
        }
    }
}
