/*
 * Command-line entry point: the first argument picks one of five jobs, and the second, the request
 * file path, is passed unchanged to that job's handler. Job names match case-sensitively.
 */
using System;

namespace BelteRex {
    class Program {
        //BelteRex.exe <job> <request file>
        static void Main(String[] args) {
            // With fewer than two arguments the job becomes the empty string and falls through to
            // the usage line, so args[1] is never read when it is missing.
            String strJob = (args.Length < 2) ? "" : args[0];
            switch(strJob) {
                case "Check":
                    new Check().Start(args[1]);
                    break;
                case "DeploySitePolicies":
                    new DeploySitePolicies().Start(args[1]);
                    break;
                case "GetSiteID":
                    new ExternalLinks().GetSiteID(args[1]);
                    break;
                case "IPApprove_Refuse":
                    new CIPApprove().IPApprove_Refuse(args[1]);
                    break;
                case "IPApprove_Allow":
                    new CIPApprove().IPApprove_Allow(args[1]);
                    break;
                default:
                    Console.WriteLine("usage: BelteRex.exe Check|DeploySitePolicies|GetSiteID|IPApprove_Refuse|IPApprove_Allow <request file>");
                    break;
            }
        }
    }
}
