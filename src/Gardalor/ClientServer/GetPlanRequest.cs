/*
 * Single-object request for one plan named by PlanId; the constructor writes the backing field
 * directly, with the same effect as the setter.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
	public class GetPlanRequest : SingleObjectRequest
	{
        [OptionalField]
	    private Guid _planId;

	    public Guid PlanId
	    {
	        get { return _planId; }
            set { _planId = value;}
	    }
        
        public GetPlanRequest(ServerUrls serverUrls, 
            AuthInfo authInfo, Guid planId)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            _planId = planId;
        }
	}
}
