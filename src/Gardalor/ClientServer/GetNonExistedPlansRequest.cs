/*
 * Single-object request carrying a list of plan identifiers; the constructor and the PlansIds
 * setter store the caller's list itself, so later changes to that list show through.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
	public class GetNonExistedPlansRequest : SingleObjectRequest
	{
        [OptionalField]
	    private List<Guid> _plansIds;

	    public List<Guid> PlansIds
	    {
	        get { return _plansIds; }
            set { _plansIds = value;}
	    }
        
        public GetNonExistedPlansRequest(ServerUrls serverUrls, 
            AuthInfo authInfo, List<Guid> plansIds)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            PlansIds = plansIds;
        }
	}
}
