/*
 * Controls the RLM_ROAM environment variable through RlmWrapper.PutEnvironment. A day count asks
 * for a roaming license, "-1" returns a roamed license, and an empty value removes the flag. Reads
 * go through System.Environment and are logged.
 */
namespace CalriNia.Space.Licensing.Reprise
{
    using JetBrains.Annotations;
    using System;
    using System.Security;
    using UnityEngine;

    /// <summary>
    /// Gets and Sets environment variables.
    /// </summary>
    public class EnvironmentVarManager
    {
        public const string RETURN_ROAM_LIC = "-1";
        public const string REUSE_ROAM_LIC = "0";
        public const string ROAMING_ENVIRONMENT_VAR = "RLM_ROAM";
        private readonly EnvironmentVariableTarget _target;

        [CanBeNull]
        private string ReadEnvironmentValue(string envVarName, EnvironmentVariableTarget target)
        {
            var value = Environment.GetEnvironmentVariable(envVarName, target);
            // A variable that is missing and one set to an empty string both come back as null.
            if (string.IsNullOrEmpty(value))
            {
                Debug.Log($"Environment variable {envVarName} not existing. Target:{_target}");
                return null;
            }
            
            Debug.Log($"Read environment variable {envVarName}={value}. Target:{_target}");
         
            return value;
        }

        private void WriteEnvironmentValue(string envVarName, string newValue)
        {
            // Null becomes an empty string, so RemoveRoamingFlag writes "RLM_ROAM=" rather than
            // skipping the write.
            string value = "";
            if (newValue != null)
            {
                value = newValue;
            }

            Debug.Log("[RLM Licensing] Setting environment variable:" + envVarName + "=" + value);
            RlmWrapper.PutEnvironment(envVarName, value);
        }

        /// <summary>
        /// The day count is passed through unchecked: "5" is written as RLM_ROAM=5.
        /// </summary>
        public void SetRoamingFlag(string maxRoamingDays)
        {
            UpdateRoamingVariable(maxRoamingDays);
        }

        public void RemoveRoamingFlag()
        {
            WriteEnvironmentValue(ROAMING_ENVIRONMENT_VAR, null);
        }

        private void UpdateRoamingVariable(string value)
        {
            WriteEnvironmentValue(ROAMING_ENVIRONMENT_VAR, value);
        }

        public void SetReturnRoamedLicenseFlag()
        {
            UpdateRoamingVariable(RETURN_ROAM_LIC);
        }
    }
}
