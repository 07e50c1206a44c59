using System;
using CYVANO.Gateway.Interfaces;

namespace CYVANO.Gateway.Models
{
    /// <summary>
    /// One line of the service messages list.
    /// </summary>
    public class ServiceMessage
    {
        public ServiceMessageType Type { get; set; }

        public DateTime DateTime { get; set; }

        public string Text { get; set; }
    }
}
