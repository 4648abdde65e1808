/*
 * Minimal SMTP server on the loopback address that records what the application mails during a
 * test. A background task accepts connections one after another and hands each to Atender. Atender
 * collects the RCPT TO addresses of each message and records every Subject header line that
 * appears before the terminating ".". When the message ends, Atender appends its recipient list as
 * one entry. Dispose stops the listener, which makes the blocking accept throw a SocketException
 * and ends the loop.
 */
namespace SistemaCtrlDoctos.Pruebas {
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading.Tasks;

    //Servidor SMTP mínimo en el puerto de Web.config: guarda los destinatarios y el asunto de cada correo
    class BuzonSmtp : IDisposable {
        /// <summary>
        /// The port comes from the "puertoCorreo" app setting, so the listener must be created
        /// before the code under test sends mail.
        /// </summary>
        private readonly TcpListener escucha = new TcpListener(IPAddress.Loopback, int.Parse(ConfigurationManager.AppSettings["puertoCorreo"]));

        /// <summary>
        /// Holds one inner list per message, in the order the messages arrived, so the tests can
        /// index them as Destinatarios[0], [1] and so on.
        /// </summary>
        public readonly List<List<string>> Destinatarios = new List<List<string>>();

        public readonly List<string> Asuntos = new List<string>();

        public BuzonSmtp() {
            escucha.Start();
            Task.Run(() => {
                try {
                    while (true) Atender(escucha.AcceptTcpClient());
                }
                catch (SocketException) { }
            });
        }

        private void Atender(TcpClient cliente) {
            using (cliente) {
                var lector = new StreamReader(cliente.GetStream());
                var escritor = new StreamWriter(cliente.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
                var para = new List<string>();
                escritor.WriteLine("220 buzon");
                string linea;
                while ((linea = lector.ReadLine()) != null) {
                    // Commands are matched on an upper-cased copy, but addresses and the subject
                    // are taken from the original line.
                    string orden = linea.ToUpperInvariant();
                    // Substring(8) drops "RCPT TO:", and the trim strips spaces and angle
                    // brackets: "RCPT TO: <a@b>" gives "a@b".
                    if (orden.StartsWith("RCPT TO:")) para.Add(linea.Substring(8).Trim(' ', '<', '>'));
                    if (orden == "DATA") {
                        escritor.WriteLine("354 datos");
                        // Body lines are read up to the lone "." that ends an SMTP message. Only
                        // lines starting exactly with "Subject: " are kept.
                        while ((linea = lector.ReadLine()) != ".")
                            if (linea.StartsWith("Subject: ")) Asuntos.Add(linea.Substring(9));
                        Destinatarios.Add(para);
                        // A fresh list is started so the next message on the same connection does
                        // not share recipients.
                        para = new List<string>();
                    }
                    if (orden == "QUIT") {
                        escritor.WriteLine("221 adios");
                        return;
                    }
                    // Every command except QUIT gets "250 ok", including the end of the message
                    // data.
                    escritor.WriteLine("250 ok");
                }
            }
        }

        public void Dispose() => escucha.Stop();
    }
}
