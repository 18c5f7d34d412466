/*
 * Command request pairing a plan identifier with its raw data bytes; the base gets the server
 * URLs, Guid.Empty and auth info.
 */
using System;
using System.Runtime.Serialization;

namespace Gardalor.ClientServer
{
    [Serializable]
    [GardalorSerializable]
	public class SavePlanRequest : CommandRequest
	{
	    [OptionalField]
        public Guid PlanId;

        /// <summary>
        /// Set only in the constructor and read through DataArray; the caller's array is stored,
        /// not copied.
        /// </summary>
        [OptionalField]
	    private readonly byte[] _dataArray;
        public byte[] DataArray
	    {
	        get { return _dataArray; }
	    }
        
        public SavePlanRequest(ServerUrls serverUrls, 
            AuthInfo authInfo, Guid planId, byte[] dataArray)
            : base(serverUrls, Guid.Empty, authInfo)
        {
            PlanId = planId;
            _dataArray = dataArray;
        }
	}
}
