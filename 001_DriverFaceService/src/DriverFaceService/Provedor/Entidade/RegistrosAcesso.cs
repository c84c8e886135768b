/*
 * Typed form of a "sendlog" message, read by ServiceComando with System.Text.Json: header fields
 * plus one LogRecord per access event.
 */
using System;
using System.Collections.Generic;

namespace DriverFaceService.Provedor.Entidade
{
    public class RegistrosAcesso
    {
        public string cmd { get; set; }
        public string sn { get; set; }
        public int count { get; set; }
        public int logindex { get; set; }
        public List<LogRecord> record { get; set; }
    }
    public class LogRecord
    {
        public Int64 enrollid { get; set; }
        public string name { get; set; }
        public string time { get; set; }
        public int mode { get; set; }
        public int inout { get; set; }
        /// <summary>
        /// The @ prefix lets the C# keyword be used as a property name, so it can match the JSON
        /// field "event".
        /// </summary>
        public int @event { get; set; }
    }
}
