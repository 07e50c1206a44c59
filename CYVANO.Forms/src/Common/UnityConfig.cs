/*
 * Holds one process-wide Unity container that supplies the Web API with its dependencies.
 */
using System;
using System.Web.Http;
using Unity;
using CYVANO.Gateway.Data.Interfaces;
using CYVANO.Gateway.Data.MessagesDb;
using Unity.WebApi;

namespace CYVANO.Forms.Common
{
    public static class UnityConfig
    {
        private static UnityContainer container = new UnityContainer();

        /// <summary>
        /// Registers an already built object under type t, so every resolution of t returns that
        /// same instance.
        /// </summary>
        public static void AddComponent(Type t, object o)
        {
            container.RegisterInstance(t, o);
        }

        public static void RegisterComponents(HttpConfiguration httpConfig)
        {
            var connStringMsg = SelfHostRunner.MessageDbConnection;
            // The message database tools are created once and shared by every request that
            // resolves them.
            container.RegisterInstance<IDatabaseTools<MessagesDb>>(new MessagesDbTools(connStringMsg, false));

            // Handing the container to the HTTP configuration is what lets controllers receive
            // constructor arguments.
            httpConfig.DependencyResolver = new UnityDependencyResolver(container);
        }
    }
}
