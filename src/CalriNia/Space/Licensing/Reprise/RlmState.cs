/*
 * Wraps the status of an RLM handle: Update reads rlm_stat for the handle, stores the code as Key
 * and fills error details through the base class when the code is not success, and Reset also
 * clears the initialized flag.
 */
using System;

namespace CalriNia.Space.Licensing.Reprise
{
    public class RlmState : BaseState
    {
        public bool IsSuccess => Key == LicensingConstants.RLM_SUCCESS;

        public bool FailedNoLicenseFound => Key == -102;

        public bool IsInitialized { get; set; }

        public RlmState() { }

        public RlmState(IntPtr rlmState) : base(rlmState) { }

        public void Update()
        {
            var stateCode = RLM.rlm_stat(RlmHandle);
            Key = stateCode;
            if (!IsSuccess)
            {
                UpdateError();
                IsInitialized = false;
            }
            
            IsInitialized = true;
        }

        public override void Reset()
        {
            base.Reset();
            IsInitialized = false;
        }
    }
}
