using System;
using Utilities;

namespace QBInfo
{
    /// <summary>
    /// Prints the QuickBooks products recorded on the machine and, given an exe path, the install found there
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            foreach (QBProducts.InstalledProductElement product in new QBProducts().AllInstalledQBProducts)
            {
                Console.WriteLine(product.Name + " | version " + product.Version + " | " + product.SKU + " | " + product.Path);
            }

            if (args.Length > 0)
            {
                string latest = new QBProducts(args[0]).LatestQBVersionInstalled();
                // LatestQBVersionInstalled gives an empty string when no install is at the path,
                // so length, not null, picks the message.
                Console.WriteLine(latest.Length > 0 ? "Installed at " + args[0] + ": " + latest
                                                    : "No QuickBooks install found at " + args[0]);
            }
        }
    }
}
