// Stand-in for the VALRELIO platform's entity metadata (VALRELIO.Runtime.Metadata.Model.Entity): entities, their
// properties and data types. A dictionary-typed property has FullTypeName "<dictionary full name>#...".
using System.Collections.Generic;

namespace VALRELIO.Runtime.Metadata.Model.Entity
{
    public enum BasicDataType
    {
        String,
        DataDictType
    }

    public class DataTypeInfo
    {
        public BasicDataType BasicType { get; set; }

        public string FullTypeName { get; set; }
    }

    public interface IPropertyInfo
    {
        DataTypeInfo DataType { get; }
    }

    public class PropertyInfo : IPropertyInfo
    {
        public DataTypeInfo DataType { get; set; } = new DataTypeInfo();
    }

    public interface IEntityInfo : IRootMetadataObject
    {
        IList<IPropertyInfo> Properties { get; }
    }

    public interface IPersistentEntityInfo : IEntityInfo
    {
    }

    public class PersistentEntityInfo : RootMetadataObject, IPersistentEntityInfo
    {
        public override RootObjectType ObjectType
        {
            get { return RootObjectType.Entity; }
        }

        public IList<IPropertyInfo> Properties { get; set; } = new List<IPropertyInfo>();
    }
}
