// Stand-in for the outside world of the test lab (runs in knet-far, 203.0.113.1; started by netlab.sh).
// It answers the servers the diagnostics contact there:
//  - STUN binding requests on UDP 3478 and 19302: a binding response (0x0101) with the request's
//    transaction id and the address and port the request came from: on 3478 as a MAPPED-ADDRESS,
//    on 19302 as an XOR-MAPPED-ADDRESS only, as modern servers answer.
//  - HTTP on TCP 80: every request, origin-form or proxy-form, gets 200 and a small body naming it.
//  - HTTPS on TCP 443 (api.ipify.org): every request gets 200 and, as plain text, the address the
//    connection came from. The certificate is the PKCS#12 file (empty password) named by args[0].
//  - DNS on UDP 53: an A query for a name in the hosts file named by args[1] gets its addresses from
//    there; a name not in it gets NXDOMAIN.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

static class FarHost
{
    static void Main(string[] args)
    {
        foreach (int port in new[] { 3478, 19302 })
        {
            var udp = new UdpClient(new IPEndPoint(IPAddress.Any, port));
            bool xor = port == 19302;
            new Thread(() => ServeStun(udp, xor)) { IsBackground = true }.Start();
        }

        var dns = new UdpClient(new IPEndPoint(IPAddress.Any, 53));
        new Thread(() => ServeDns(dns, args[1])) { IsBackground = true }.Start();

        Listen(80, null);
        Listen(443, new X509Certificate2(args[0], ""));
        Console.WriteLine("ready");
        Thread.Sleep(Timeout.Infinite);
    }

    static void Listen(int port, X509Certificate2 certificate)
    {
        var listener = new TcpListener(IPAddress.Any, port);
        listener.Start();
        new Thread(() =>
        {
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() => ServeHttp(client, certificate)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
    }

    static void ServeStun(UdpClient udp, bool xor)
    {
        while (true)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            byte[] request = udp.Receive(ref from);
            // A binding request: type 0x0001 and the magic cookie 0x2112A442.
            if (request.Length < 20 || request[0] != 0x00 || request[1] != 0x01 ||
                request[4] != 0x21 || request[5] != 0x12 || request[6] != 0xA4 || request[7] != 0x42)
                continue;

            var response = new byte[32];
            response[0] = 0x01; response[1] = 0x01;          // binding response
            response[3] = 12;                                // attributes' length
            Array.Copy(request, 4, response, 4, 16);         // magic cookie and transaction id
            response[21] = (byte)(xor ? 0x20 : 0x01);        // XOR-MAPPED-ADDRESS or MAPPED-ADDRESS
            response[23] = 8;                                // its length
            response[25] = 0x01;                             // IPv4
            response[26] = (byte)(from.Port >> 8); response[27] = (byte)from.Port;
            Array.Copy(from.Address.MapToIPv4().GetAddressBytes(), 0, response, 28, 4);
            for (int i = 0; xor && i < 4; i++)
            {
                // XORed with the magic cookie: the port with its first two bytes, the address with all four.
                if (i < 2) response[26 + i] ^= response[4 + i];
                response[28 + i] ^= response[4 + i];
            }
            udp.Send(response, response.Length, from);
        }
    }

    static void ServeDns(UdpClient udp, string hostsFile)
    {
        while (true)
        {
            var from = new IPEndPoint(IPAddress.Any, 0);
            byte[] query = udp.Receive(ref from);
            // The question (one): the name's labels, its closing zero, then type and class.
            var labels = new List<string>();
            int end = 12;
            while (end < query.Length && query[end] != 0)
            {
                labels.Add(Encoding.ASCII.GetString(query, end + 1, Math.Min(query[end], query.Length - end - 1)));
                end += query[end] + 1;
            }
            end += 5;
            if (end > query.Length) continue;

            string name = string.Join(".", labels);
            var entries = File.ReadAllLines(hostsFile).Select(line => line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                .Where(fields => fields.Length > 1 && fields.Skip(1).Contains(name, StringComparer.OrdinalIgnoreCase)).ToList();
            bool isA = query[end - 4] == 0 && query[end - 3] == 1;
            var answers = isA ? entries.Select(fields => IPAddress.Parse(fields[0]).GetAddressBytes()).ToList() : new List<byte[]>();

            var response = new List<byte>(query.Take(end));
            response[2] = (byte)(0x84 | (query[2] & 0x79));            // a response, authoritative; opcode and RD kept
            // Answers come only from the hosts file and nothing is forwarded. A name missing there
            // gets NXDOMAIN even though the flags claim recursion, unlike a recursive resolver,
            // which would look the name up.
            response[3] = (byte)(entries.Count == 0 ? 0x83 : 0x80);     // recursion available; NXDOMAIN for an unknown name
            response[6] = 0; response[7] = (byte)answers.Count;
            response[8] = response[9] = response[10] = response[11] = 0;
            foreach (byte[] address in answers)
            {
                // The question's name (a pointer to offset 12), A, IN, a TTL of 60 s, 4 bytes of address.
                response.AddRange(new byte[] { 0xC0, 12, 0, 1, 0, 1, 0, 0, 0, 60, 0, 4 });
                response.AddRange(address);
            }
            udp.Send(response.ToArray(), response.Count, from);
        }
    }

    // Plain HTTP when certificate is null, else HTTPS with it.
    static void ServeHttp(TcpClient client, X509Certificate2 certificate)
    {
        using (client)
        {
            try
            {
                Stream stream = client.GetStream();
                if (certificate != null)
                {
                    var tls = new SslStream(stream);
                    tls.AuthenticateAsServer(certificate);
                    stream = tls;
                }
                var reader = new StreamReader(stream, Encoding.ASCII);
                string requestLine = reader.ReadLine() ?? "";
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }

                string caller = ((IPEndPoint)client.Client.RemoteEndPoint).Address.MapToIPv4().ToString();
                byte[] body = Encoding.ASCII.GetBytes(certificate != null ? caller
                    : "<html><body>knet-far answered: " + WebUtility.HtmlEncode(requestLine) + "</body></html>\n");
                string contentType = certificate != null ? "text/plain" : "text/html";
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: " + contentType + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
            catch (IOException)
            {
            }
            catch (AuthenticationException)
            {
            }
        }
    }
}
