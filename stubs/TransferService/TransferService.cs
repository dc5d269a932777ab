// Stand-in for the audio transfer web service (AudioService.ITransferService), which can't be had.
// Hosts the contract on the address given as its first argument (on 127.0.0.1); getAudioByUserId answers
// with the path of the file named after the user id in the folder given as its second argument, or "".
using System;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using AsrProvider.AudioService;

namespace TransferService
{
    public class TransferService : ITransferService
    {
        private static string audioFolder = "";

        public static ServiceHost Open(string address, string folder)
        {
            audioFolder = Path.GetFullPath(folder);
            var host = new ServiceHost(typeof(TransferService), new Uri(address));
            host.AddServiceEndpoint(typeof(ITransferService), new BasicHttpBinding(), "");
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            Open(args[0], args[1]);
            Console.WriteLine("TransferService on " + args[0] + ", audio in " + args[1]);
            Console.ReadLine();
        }

        public getAudioByUserIdResponse getAudioByUserId(getAudioByUserId request)
        {
            var file = Directory.Exists(audioFolder) ? Directory.GetFiles(audioFolder, request.userId + ".*").FirstOrDefault() : null;
            return new getAudioByUserIdResponse(file ?? "");
        }

        public Task<getAudioByUserIdResponse> getAudioByUserIdAsync(getAudioByUserId request)
        {
            return Task.FromResult(getAudioByUserId(request));
        }
    }
}
