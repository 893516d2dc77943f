// Stands in for the mail server (SMTP) that the Web API's System.Net.Mail.SmtpClient sends through (Web.config's
// system.net/mailSettings and the mandator's SmtpHost/SmtpPort point at it). Listens on 127.0.0.1:<MPPA_SMTP_PORT,
// default 2525>, speaks EHLO/HELO, AUTH LOGIN/PLAIN (any credentials), MAIL FROM, RCPT TO, DATA, RSET, NOOP, QUIT,
// and keeps each mail it accepts, raw and dot-unstuffed, as <UTC time>-<id>.eml in MPPA_MAIL_DIR (default
// <temp>/mppa/mail). Run until killed: mono stubs/SmtpSink/bin/SmtpSink.exe
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmtpSink
{
    public static class Program
    {
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591); // keeps every byte of 8-bit mail as it came
        static string folder;

        public static void Main()
        {
            var port = int.Parse(Environment.GetEnvironmentVariable("MPPA_SMTP_PORT") ?? "2525");
            folder = Environment.GetEnvironmentVariable("MPPA_MAIL_DIR") ?? Path.Combine(Path.GetTempPath(), "mppa", "mail");
            Directory.CreateDirectory(folder);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("SmtpSink on 127.0.0.1:" + port + ", mails in " + folder);
            while (true)
            {
                var client = listener.AcceptTcpClient();
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        static void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Latin1);
                var writer = new StreamWriter(stream, Latin1) { NewLine = "\r\n", AutoFlush = true };
                writer.WriteLine("220 localhost SmtpSink ESMTP");
                bool haveSender = false, haveRecipient = false;
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    var verb = line.Split(' ')[0].ToUpperInvariant();
                    var argument = line.Length > verb.Length ? line.Substring(verb.Length + 1).Trim() : "";
                    if (verb == "EHLO")
                        writer.WriteLine("250-localhost\r\n250-AUTH LOGIN PLAIN\r\n250 8BITMIME");
                    else if (verb == "HELO")
                        writer.WriteLine("250 localhost");
                    else if (verb == "AUTH")
                    {
                        var parts = argument.Split(' ');
                        if (parts[0].ToUpperInvariant() == "LOGIN")
                        {
                            if (parts.Length < 2) { writer.WriteLine("334 VXNlcm5hbWU6"); reader.ReadLine(); }
                            writer.WriteLine("334 UGFzc3dvcmQ6");
                            reader.ReadLine();
                        }
                        else if (parts.Length < 2) { writer.WriteLine("334 "); reader.ReadLine(); }
                        // Any mechanism and any credentials get 235: the lines read are ignored
                        // and a name other than LOGIN is handled like PLAIN, where an SMTP server
                        // checks credentials and answers 504 to a mechanism it does not offer.
                        writer.WriteLine("235 Authentication successful");
                    }
                    else if (verb == "MAIL") { haveSender = true; haveRecipient = false; writer.WriteLine("250 OK"); }
                    else if (verb == "RCPT")
                    {
                        // The address is not checked: once MAIL has come, every recipient is
                        // accepted, where an SMTP server may refuse one.
                        haveRecipient = haveSender;
                        writer.WriteLine(haveSender ? "250 OK" : "503 MAIL FROM first");
                    }
                    else if (verb == "DATA")
                    {
                        if (!haveRecipient) { writer.WriteLine("503 RCPT TO first"); continue; }
                        writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                        var mail = new StringBuilder();
                        while ((line = reader.ReadLine()) != null && line != ".")
                            mail.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                        var name = DateTime.UtcNow.ToString("yyyyMMddHHmmssfff") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".eml";
                        // Stored as received, without the Received trace header an SMTP server
                        // adds on delivery.
                        File.WriteAllText(Path.Combine(folder, name + ".part"), mail.ToString(), Latin1);
                        File.Move(Path.Combine(folder, name + ".part"), Path.Combine(folder, name)); // seen whole or not at all
                        haveSender = haveRecipient = false;
                        writer.WriteLine("250 OK queued as " + name);
                    }
                    else if (verb == "RSET") { haveSender = haveRecipient = false; writer.WriteLine("250 OK"); }
                    else if (verb == "NOOP")
                        writer.WriteLine("250 OK");
                    else if (verb == "QUIT") { writer.WriteLine("221 Bye"); break; }
                    else
                        writer.WriteLine("502 Command not implemented");
                }
            }
        }
    }
}
