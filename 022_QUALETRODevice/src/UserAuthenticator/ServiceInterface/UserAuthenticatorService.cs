/*
 * Serves the alive health route with an empty response and checks whether an account name is
 * domain-qualified.
 */
using System;
using ServiceStack;
using QUALETRO.Device.UserAuthenticator.Types;
using QUALETRO.WebServiceHost.Utils;

namespace QUALETRO.Device.UserAuthenticator.ServiceInterface
{
    public class UserAuthenticatorService : Service
    {
        public static bool IsDomainUser(string name)
        {
            // True when splitting on '@' or '\' gives exactly two non-empty parts: "u@corp" is
            // true, "a@b@c" and "@u" are false, and null is false.
            return name?.Split(new[] { '@' }, StringSplitOptions.RemoveEmptyEntries).Length == 2
                || name?.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries).Length == 2;
        }

        /// <summary>
        /// Service health check endpoint.
        /// </summary>
        public object Get(GetAliveRequest request)
        {
            return new GetAliveResponse();
        }
    }
}
