// Replacement for the auth system's metadata configuration (VALRELIO.Auth.Core.MetaConfig): the permission function
// of a business component, its code the component's full name, its name the component's alias and its data entity
// the master entity's full name.
using System.Collections.Generic;
using System.Linq;

using VALRELIO.Auth.Entity;
using VALRELIO.Runtime.Metadata.Engine;
using VALRELIO.Runtime.Metadata.Model.BizComponent;
using VALRELIO.Runtime.Metadata.Model.Entity;

namespace VALRELIO.Auth.Core.MetaConfig
{
    public class AuthBizFormInfo
    {
        private readonly IBizComponentInfo _bizComp;
        private readonly IPersistentEntityInfo _masterEntity;

        public AuthBizFormInfo(IBizComponentInfo bizComp, IPersistentEntityInfo masterEntity)
        {
            _bizComp = bizComp;
            _masterEntity = masterEntity;
        }

        public FunctionInfo[] GetFunctionInfos(IMetadataEngine engine)
        {
            return new FunctionInfo[]
            {
                new FunctionInfo { Code = _bizComp.FullName, Name = _bizComp.Alias.ToString(), DataEntity = _masterEntity.FullName }
            };
        }

        public static FunctionInfo[] GetFunctionInfos(Dictionary<IBizComponentInfo, IPersistentEntityInfo> bizCompAndMasterEntityDict, IMetadataEngine engine)
        {
            return bizCompAndMasterEntityDict.SelectMany(pair => new AuthBizFormInfo(pair.Key, pair.Value).GetFunctionInfos(engine)).ToArray();
        }
    }
}
