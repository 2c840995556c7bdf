/*
 * Static helpers over the native RLM calls. ReadLicenses walks the server's product enumeration
 * for one product name and version and copies each entry into a LicensedProduct. The other two
 * helpers convert native strings and set RLM environment variables. The product handle comes from
 * rlm_products and is freed after the walk, and an empty list is returned when no enumeration
 * comes back.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.Space.Licensing.Reprise
{
    public static class RlmWrapper
    {
        /// <summary>
        /// Reads the licenses on server site.
        /// </summary>
        public static List<LicensedProduct> ReadLicenses(IntPtr rlmHandle, string name, string version)
        {
            // Allocates, initializes, and returns an enumeration of license products and their counts..
            var productHandle = RLM.rlm_products(rlmHandle, name, version);

            var licenses = new List<LicensedProduct>();
            // A zero handle gives an empty list, and rlm_products_free is not called.
            if (productHandle == IntPtr.Zero)
            {
                return licenses;
            }

            // Moves to the first entry; the do-while reads an entry before testing
            // rlm_product_next, so the loop expects the enumeration to hold at least one product.
            RLM.rlm_product_first(productHandle);
            do
            {
                var productName = ToString(RLM.rlm_product_name(productHandle));
                var productVersion = ToString(RLM.rlm_product_ver(productHandle));
                var expiration = ToString(RLM.rlm_product_exp(productHandle));
                var expirationInDays = RLM.rlm_product_exp_days(productHandle);
                var customer = ToString(RLM.rlm_product_customer(productHandle));
                var hostId = ToString(RLM.rlm_product_hostid(productHandle));
                var servername = ToString(RLM.rlm_product_server(productHandle));
                var isFloating = RLM.rlm_product_isfloating(productHandle);
                var isNodeLocked = RLM.rlm_product_isnodelocked(productHandle);
                var isThisRoaming = RLM.rlm_product_thisroam(productHandle);
                var options = ToString(RLM.rlm_product_options(productHandle));

                // Only the thisroam flag becomes a bool, and it is true only when the native call
                // returned 1.
                var product = new LicensedProduct
                {
                    Name = productName,
                    Version = productVersion,
                    Expires = expiration,
                    ExpiresDays = expirationInDays,
                    Customer = customer,
                    Options = options,
                    HostId = hostId,
                    ServerName = servername,
                    IsThisRoaming = isThisRoaming == 1
                };

                licenses.Add(product);
            } while (RLM.rlm_product_next(productHandle) >= 0);

            // Frees the native enumeration once the loop has ended.
            RLM.rlm_products_free(productHandle);

            return licenses;
        }

        /// <summary>
        /// Converts a <see cref="IntPtr"/> into a <see cref="string"/> value.
        /// </summary>
        public static string ToString(IntPtr intPtr)
        {
            return RLM.marshalToString(intPtr);
        }

        /// <summary>
        /// Puts environment variables to the execution environment.
        /// </summary>
        public static void PutEnvironment(string envVarName, string stringVal)
        {
            // Builds the NAME=value form; for example, ("FOO", "7") becomes FOO=7.
            RLM.rlm_putenv(envVarName + "=" + stringVal);
        }
    }
}
