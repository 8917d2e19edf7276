/*
 * Converts 16×16 planar sprite graphics in a binary file into a plane-by-plane layout, copying the
 * bytes before a chosen offset and any incomplete tail block unchanged. Main reads the language,
 * bitplane-count, overwrite and offset switches, and then takes the first two arguments that are
 * not switches as the input and output paths. It checks the paths, the drives, the file size and
 * the offset in turn, and each failed check prints a red message and returns before any file is
 * written. Only after all checks pass does it read the input and pass each complete 128-byte block
 * to Process128Block. Each converted block is then cut down to the requested number of bitplanes
 * as it is written.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Linq;
using System.Numerics;

/// <summary>
/// Holds the command-line entry point and the static helpers it uses to parse offsets and rearrange
/// sprite blocks. Apart from the console, no state is shared between the methods.
/// </summary>
internal class Program
{
    /// <summary>
    /// Runs the whole tool in one pass: switch parsing, argument counting, validation, then
    /// conversion. Every exit path returns normally after printing its message, and the conversion
    /// step is the only one that opens the output file.
    /// </summary>
    static private void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;

        Console.WriteLine("Planar graphics to PC Engine sprites converter (p2PCEs.exe) v.1.0");
        Console.WriteLine("©2025 Example Studio (Dev)");
        Console.WriteLine("www.example-studio.example");
        Console.WriteLine("");

        // Counts the recognised switch kinds that are not file paths, one per kind however many
        // times it appears, so that args.Length minus this value estimates how many file arguments
        // were given.
        int countSpecialArgs = 0;

        string programLanguage = "English";
        string[] greekFlags = { "-el", "/el", "-gr", "/gr", "-greek", "/greek", "-ελληνικά", "/ελληνικά", "-ελληνικα", "/ελληνικα", "-ελ", "/ελ" };
        // Each argument is lower-cased before it is compared, so "-EL" and "-ΕΛ" also select
        // Greek.
        bool isGreekFlagArgument = args.Any(arg => greekFlags.Contains(arg.ToLower()));
        if (isGreekFlagArgument)
        {
            programLanguage = "Greek";
        }

        // Default to 4 bitplanes
        int numBitplanes = 4;

        // The three bitplane checks run in a fixed order, so if several are given the higher one
        // wins whatever their order on the command line: "-3bpp -1bpp" yields 3 planes. No flag
        // means 4.
        string[] bpp1Flags = { "-1bpp", "/1bpp" };
        bool is1bppFlagArgument = args.Any(arg => bpp1Flags.Contains(arg.ToLower()));
        if (is1bppFlagArgument)
        {
            numBitplanes = 1;
        }

        string[] bpp2Flags = { "-2bpp", "/2bpp" };
        bool is2bppFlagArgument = args.Any(arg => bpp2Flags.Contains(arg.ToLower()));
        if (is2bppFlagArgument)
        {
            numBitplanes = 2;
        }

        string[] bpp3Flags = { "-3bpp", "/3bpp" };
        bool is3bppFlagArgument = args.Any(arg => bpp3Flags.Contains(arg.ToLower()));
        if (is3bppFlagArgument)
        {
            numBitplanes = 3;
        }

        int offset = 0;
        string offsetValue = "";
        bool hasOffsetArgument = false;
        bool offsetArgumentIsEmpty = false;
        // Unlike the other switches, these forms are matched exactly, so a mixed-case "-Overwrite"
        // is not recognised. The Greek forms use the Greek letter omicron.
        bool hasOverwrite = args.Contains("-o") || args.Contains("-O") ||
                            args.Contains("/o") || args.Contains("/O") ||
                            args.Contains("-ο") || args.Contains("-Ο") ||  // Greek
                            args.Contains("/ο") || args.Contains("/Ο") ||
                            args.Contains("-overwrite") || args.Contains("/overwrite");

        string[] offsetParameters = { "-p=", "/p=", "-padding=", "/padding=", "-offset=", "/offset=" };

        // Only the first argument with an offset prefix is used, and any later ones are ignored.
        // The prefix match ignores case, so "-OFFSET=10" is accepted.
        foreach (var arg in args)
        {
            var found = offsetParameters.FirstOrDefault(keyword =>
                arg.StartsWith(keyword, StringComparison.OrdinalIgnoreCase));

            if (found != null)
            {
                // Keeps everything after the prefix, for example "80h" from "-offset=80h". An
                // argument of just "-offset=" gives an empty value, which is reported after the
                // usage check.
                offsetValue = arg.Substring(found.Length, arg.Length - found.Length);
                if (offsetValue == "")
                {
                    offsetArgumentIsEmpty = true;
                }
                hasOffsetArgument = true;
                break;
            }
        }

        // Only the language, overwrite and offset switches are counted here. A bitplane flag or
        // any other switch still counts toward args.Length minus countSpecialArgs.
        if (programLanguage == "Greek") countSpecialArgs += 1;
        if (hasOverwrite) countSpecialArgs += 1;
        if (hasOffsetArgument) countSpecialArgs += 1;

        // This holds exactly when at least one argument was given, so running the tool with no
        // arguments shows the usage text without a red error line.
        if (args.Length + countSpecialArgs > 0)
        {
            if ((args.Length - countSpecialArgs) == 0)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                if (programLanguage == "Greek")
                    Console.WriteLine("Τα ορίσματα για τα αρχεία εισόδου και εξόδου δεν έχουν δοθεί.");
                else
                    Console.WriteLine("Input and output files arguments are missing.");
                Console.ResetColor();
            }
            if ((args.Length - countSpecialArgs) == 1)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                if (programLanguage == "Greek")
                    Console.WriteLine("Έχει δοθεί όρισμα μόνο για ένα αρχείο.");
                else
                    Console.WriteLine("Only one file argument is provided.");
                Console.ResetColor();
            }
        }

        // For example, "in.bin -el" gives 2 − 1 = 1, so the usage text is printed and Main
        // returns. "in.bin -2bpp" gives 2 − 0 = 2 and gets past this check, and the missing second
        // path is then caught by the path search below.
        if ((args.Length - countSpecialArgs) < 2)
        {
            if (programLanguage == "Greek")
            {
                Console.WriteLine("Χρήση:");
                Console.WriteLine("");
                Console.WriteLine("> p2PCEs <αρχείο εισόδου> <αρχείο εξόδου> [-offset=nn] [-1bpp | -2bpp | -3bpp | -4bpp] [-overwrite] [-el]");
                Console.WriteLine("");
                Console.WriteLine("Πληροφορίες ορισμάτων:");
                Console.WriteLine("");
                Console.WriteLine(" -offset=nn");
                Console.WriteLine("    Συνώνυμα: -p=nn, -padding=nn.");
                Console.WriteLine("    Μετατρέπει τα bytes τού αρχείου από τη συγκεκριμένη διεύθυνση (nn) και μετά.");
                // The local helper prints the rules for decimal and hex offsets, indented here to
                // match the usage layout.
                InfoOn_nn_decOrHex("    ");
                Console.WriteLine("    Η προεπιλεγμένη τιμή είναι μηδέν.");
                Console.WriteLine("");
                Console.WriteLine(" -1bpp | -2bpp | -3bpp | -4bpp");
                Console.WriteLine("    Μπορείτε να επιλέξετε πλήθος bitplanes για το αρχείο εξόδου, από 1 έως 4.");
                Console.WriteLine("    Τα γραφικά στο αρχείο εισόδου έχουν πάντα 4 bitplanes.");
                Console.WriteLine("    Το προεπιλεγμένο πλήθος bitplanes είναι 4.");
                Console.WriteLine("");
                Console.WriteLine(" -overwrite");
                Console.WriteLine("    Συνώνυμο: -o.");
                Console.WriteLine("    Εάν το αρχείο εξόδου υπάρχει, τότε αντικαθίσταται.");
                Console.WriteLine("    Δεν είναι προεπιλεγμένο· εάν το αρχείο εξόδου υπάρχει, η διαδικασία διακόπτεται.");
                Console.WriteLine("");
                Console.WriteLine(" -el");
                Console.WriteLine("    Συνώνυμα: -gr, -greek, -ελ, -ελληνικά.");
                Console.WriteLine("    Το πρόγραμμα εμφανίζεται στην ελληνική γλώσσα.");
                Console.WriteLine("    Η προεπιλεγμένη γλώσσα είναι τα Αγγλικά.");
                Console.WriteLine("");
            }
            else // English
            {
                Console.WriteLine("Usage:");
                Console.WriteLine("");
                Console.WriteLine("> p2PCEs <input file> <output file> [-offset=nn] [-1bpp | -2bpp | -3bpp | -4bpp] [-overwrite] [-el]");
                Console.WriteLine("");
                Console.WriteLine("Arguments details:");
                Console.WriteLine("");
                Console.WriteLine(" -offset=nn");
                Console.WriteLine("    Synonyms: -p=nn, -padding=nn.");
                Console.WriteLine("    Converts the file bytes starting from the specified address (nn) onward.");
                InfoOn_nn_decOrHex("    ");
                Console.WriteLine("    The default value is zero.");
                Console.WriteLine("");
                Console.WriteLine(" -1bpp | -2bpp | -3bpp | -4bpp");
                Console.WriteLine("    You may choose a number of bitplanes for the output file, from 1 to 4.");
                Console.WriteLine("    The input graphics always have 4 bitplanes.");
                Console.WriteLine("    The default value is 4 bitplanes.");
                Console.WriteLine("");
                Console.WriteLine(" -overwrite");
                Console.WriteLine("    Synonym: -o.");
                Console.WriteLine("    When enabled, the output file is overwritten, if it exists.");
                Console.WriteLine("    If disabled and the output file exists, the process is aborted.");
                Console.WriteLine("    It is not enabled by default.");
                Console.WriteLine("");
                Console.WriteLine(" -el");
                Console.WriteLine("    Synonyms: -gr, -greek, -ελ, -ελληνικά.");
                Console.WriteLine("    Sets the program language to Greek.");
                Console.WriteLine("    The default program language is English.");
                Console.WriteLine("");
            }
            return;
        }

        // An empty offset is reported here rather than when it is parsed, so that a command
        // missing a file argument shows the usage text first.
        if (offsetArgumentIsEmpty)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (programLanguage == "Greek")
                Console.WriteLine("Το όρισμα για το offset δεν έχει τιμή.");
            else
                Console.WriteLine("The offset argument doesn't have a value.");
            Console.ResetColor();
            InfoOn_nn_decOrHex();
            Console.WriteLine("");
            return;
        }

        if (offsetValue != "")
        {
            // Decimal is tried first, so an all-digit value such as "100" means 100 and not 0x100.
            // A value containing a letter A–F, such as "1F", fails this test and goes to the hex
            // branch, giving 31.
            if (IsDecimal(offsetValue))
            {
                // BigInteger allows any number of digits without overflow, and the value is
                // clamped to int.MaxValue. An oversized offset therefore fails the
                // offset-beyond-file-size check later rather than throwing here.
                offset = (int)BigInteger.Min(BigInteger.Parse(offsetValue), int.MaxValue);
            }
            else if (IsHex(offsetValue))
            {
                offset = HexToDec(offsetValue);
            }
            else
            {
                bool IsOffsetInvalid = true;
                // Handles a single "$" or "h"/"H" marker at either end. Both letters are turned
                // into "$" so that one test covers "$80", "80h" and "H80".
                string processedOffset = offsetValue.Replace("h", "$").Replace("H", "$");
                if (processedOffset.StartsWith('$') || processedOffset.EndsWith('$'))
                {
                    // Requires exactly one marker to be removed. "$80" becomes "80", which parses
                    // to 128, while "h80h" loses two characters and is rejected. A lone "$" leaves
                    // an empty string, which IsHex rejects.
                    if (processedOffset.Replace("$", "").Length + 1 == offsetValue.Length)
                    {
                        processedOffset = processedOffset.Replace("$", "");
                        if (IsHex(processedOffset))
                        {
                            IsOffsetInvalid = false;
                            offset = HexToDec(processedOffset);
                        }
                    }
                }

                if (IsOffsetInvalid)
                {
                    Console.ForegroundColor = ConsoleColor.Red;
                    if (programLanguage == "Greek")
                        Console.WriteLine("Το όρισμα για το offset δεν έχει έγκυρη τιμή.");
                    else
                        Console.WriteLine("The offset argument value is invalid.");
                    Console.ResetColor();
                    InfoOn_nn_decOrHex();
                    Console.WriteLine("");
                    return;
                }
            }
        }

        string inputFilePath = "", outputFilePath = "";
        int first = -1, second = -1;
        // First discover the file paths...
        for (int i = 0; i < args.Length; i++)
        {
            // Any argument starting with '-' or '/' counts as a switch, so it is never taken as a
            // file path. Arguments after the second path are ignored.
            if (!args[i].StartsWith('-') && !args[i].StartsWith('/'))
            {
                if (first == -1)
                {
                    first = i;
                }
                else if (second == -1)
                {
                    second = i;
                    break;
                }
            }
        }

        // This catches cases the count above let through. For example, "in.bin -3bpp" found only
        // one path because the bitplane flag was counted as a possible file.
        if (first == -1 || second == -1)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (programLanguage == "Greek")
                Console.WriteLine("Έχει δοθεί όρισμα μόνο για ένα αρχείο.");
            else
                Console.WriteLine("Only one file argument is provided.");

            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        inputFilePath = args[first];
        outputFilePath = args[second];

        string inputFileName = Path.GetFileName(inputFilePath);
        string outputFileName = Path.GetFileName(outputFilePath);

        // The file name and the full path are checked separately against the platform's
        // invalid-character lists, first for the input and then for the output.
        if (inputFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (programLanguage == "Greek")
                Console.WriteLine("Σφάλμα: Το όνομα αρχείου εισαγωγής περιέχει μη έγκυρους χαρακτήρες.");
            else
                Console.WriteLine("Error: Input file name has invalid characters.");

            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        if (inputFilePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (programLanguage == "Greek")
                Console.WriteLine("Σφάλμα: Η διαδρομή τού αρχείου εισαγωγής περιέχει μη έγκυρους χαρακτήρες.");
            else
                Console.WriteLine("Error: Input file path has invalid characters.");

            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        if (outputFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (programLanguage == "Greek")
                Console.WriteLine("Σφάλμα: Το όνομα αρχείου εξαγωγής περιέχει μη έγκυρους χαρακτήρες.");
            else
                Console.WriteLine("Error: Output file name has invalid characters.");

            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        if (outputFilePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (programLanguage == "Greek")
                Console.WriteLine("Σφάλμα: Η διαδρομή τού αρχείου εξαγωγής περιέχει μη έγκυρους χαρακτήρες.");
            else
                Console.WriteLine("Error: Output file path has invalid characters.");

            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        if (!File.Exists(inputFilePath))
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (programLanguage == "Greek")
                Console.WriteLine("Σφάλμα: Το αρχείο εισόδου '" + inputFilePath + "' δε βρέθηκε.");
            else
                Console.WriteLine("Error: The input file '" + inputFilePath + "' does not exist.");

            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        // Without the overwrite switch, an existing output file stops the run. With it,
        // FileMode.Create below truncates the file.
        if (File.Exists(outputFilePath) && !hasOverwrite)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (programLanguage == "Greek")
            {
                Console.WriteLine("Σφάλμα: Το αρχείο εξόδου '" + outputFilePath + "' υπάρχει ήδη.");
                Console.ForegroundColor = ConsoleColor.DarkGray;
                Console.WriteLine("Θα πρέπει να το διαγράψετε, ή να χρησιμοποιήσετε το όρισμα -o ή -overwrite ώστε να το αντικαταστήσετε.");
            }
            else
            {
                Console.WriteLine("Error: The output file '" + outputFilePath + "' exists.");
                Console.ForegroundColor = ConsoleColor.DarkGray;
                Console.WriteLine("You should delete it first, or you may use the -o or -overwrite argument to overwrite it.");
            }
            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        // A relative path such as "out.bin" has no root, so the current directory stands in for
        // the drive. It is used both for the directory check and for the DriveInfo lookup below.
        string outputDriveLetterRoot = Path.GetPathRoot(outputFilePath);

        if (string.IsNullOrEmpty(outputDriveLetterRoot))
        {
            outputDriveLetterRoot = Environment.CurrentDirectory;
        }

        // Determine the output directory
        string outputDirectory = Path.GetDirectoryName(outputFilePath);
        if (string.IsNullOrEmpty(outputDirectory))
        {
            outputDirectory = "";
        }

        if (string.IsNullOrEmpty(outputDriveLetterRoot))
        {
            outputDriveLetterRoot = "";
        }

        // Validate the output directory path
        try
        {
            // For "out.bin" the directory is empty, so the current directory is checked. For
            // "sub\out.bin", "sub" is checked relative to the current directory.
            string directoryToCheck = outputDirectory;

            // If no directory is provided, use the logical drive's root directory
            if (string.IsNullOrEmpty(directoryToCheck))
            {
                directoryToCheck = outputDriveLetterRoot;
            }

            // Check if the logical drive or directory exists
            if (!Directory.Exists(directoryToCheck))
            {
                Console.ForegroundColor = ConsoleColor.Red;
                if (programLanguage == "Greek")
                    Console.WriteLine("Σφάλμα: Η διαδρομή αρχείου εξόδου δεν υπάρχει.");
                else
                    Console.WriteLine("Error: Output file path does not exist.");

                Console.WriteLine("");
                Console.ResetColor();
                return;
            }
        }
        catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (programLanguage == "Greek")
                Console.WriteLine("Σφάλμα: " + ex.Message);
            else
                Console.WriteLine("Error: " + ex.Message);

            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        // Check that the logical drive is not read-only media. DriveInfo throws for a network share
        // (\\server\share), which has no drive letter, so a share skips the drive checks.
        DriveInfo driveInfo = null;
        try
        {
            // If DriveInfo rejects the root, driveInfo stays null and both the read-only-media
            // check and the free-space check are skipped.
            driveInfo = new DriveInfo(outputDriveLetterRoot);
        }
        catch (ArgumentException)
        {
        }
        // IsReady is tested before DriveFormat because the format can only be read from a ready
        // drive. An optical drive is rejected by its type alone, even when it is empty.
        if (driveInfo != null && (driveInfo.DriveType == DriveType.CDRom || (driveInfo.IsReady && driveInfo.DriveFormat == "CDFS")))
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (programLanguage == "Greek")
                Console.WriteLine("Σφάλμα: Δεν είναι δυνατή η εγγραφή σε μέσα που είναι μόνο για ανάγνωση (π.χ. CD/DVD).");
            else
                Console.WriteLine("Error: Cannot write to read-only media (e.g., CD/DVD).");

            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        // Get the input file size
        byte[] inputFileData;
        int filesize = 0;
        var fileInfo = new FileInfo(inputFilePath);
        try
        {
            // FileInfo.Length is a long, and the checked cast throws OverflowException for files
            // of 2 GiB or more. The buffers and offsets below are all int-indexed.
            filesize = checked((int)fileInfo.Length); // Throws if too large
        }
        catch (OverflowException)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (programLanguage == "Greek")
                Console.WriteLine("Το αρχείο είναι υπερβολικά μεγάλο για να επεξεργαστεί.");
            else
                Console.WriteLine("The file is too large to be processed.");

            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        // Check if there is enough disk space available
        if (driveInfo != null && driveInfo.IsReady && driveInfo.AvailableFreeSpace < filesize)
        {
            // The free space is compared with the input size because the output is never larger:
            // the prefix and tail keep their length and each 128-byte block becomes 128, 96, 64 or
            // 32 bytes.
            Console.ForegroundColor = ConsoleColor.Red;
            if (programLanguage == "Greek")
                Console.WriteLine("Σφάλμα: Δεν υπάρχει αρκετός διαθέσιμος χώρος στον δίσκο.");
            else
                Console.WriteLine("Error: There is not enough disk space available.");

            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        // Process128Block stores each bitplane as its own 32-byte run, so keeping the first n runs
        // keeps the first n planes: 1 plane gives 32 bytes, 2 give 64, 3 give 96 and 4 give the
        // full 128.
        int numBytesToWrite = 128 * numBitplanes / 4;

        // Check if the input file has enough space to contain at least one sprite
        if (filesize < 128)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (programLanguage == "Greek")
                Console.WriteLine("Δεν υπάρχει αρκετός χώρος στο αρχείο για κάποιο sprite.");
            else
                Console.WriteLine("Not enough space in the file for a sprite.");

            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        // Validate offset
        if (offset >= filesize)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (programLanguage == "Greek")
                Console.WriteLine("Το offset ξεπερνάει το μέγεθος του αρχείου.");
            else
                Console.WriteLine("The offset is beyond the file size.");

            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        // The offset must leave room for one whole block. For example, a 300-byte file with offset
        // 200 has only 100 bytes left and is rejected, while offset 100 leaves 200 bytes, which is
        // one sprite plus 72 tail bytes.
        int sizeAfterOffset = filesize - offset;
        if (sizeAfterOffset < 128)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (programLanguage == "Greek")
                Console.WriteLine("Δεν υπάρχει αρκετός χώρος μετά το offset για κάποιο sprite.");
            else
                Console.WriteLine("Not enough space after the offset for a sprite.");

            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        // Do the actual conversion and write the file
        try
        {
            // The file is read again in full here, and the sizes below come from the filesize
            // measured earlier, not from the length of this array.
            inputFileData = File.ReadAllBytes(inputFilePath);

            int sizeFromOffset = filesize - offset;
            // For example, 200 bytes from the offset give 1 complete sprite and 72 remaining
            // bytes.
            int completeSpritesCount = sizeFromOffset / 128;
            int remainingBytes = sizeFromOffset % 128;

            // FileMode.Create creates the file or truncates an existing one. The earlier check
            // ensures this only happens when the overwrite switch was given.
            using (var outputStream = new FileStream(outputFilePath, FileMode.Create, FileAccess.Write))
            {
                // Write bytes before offset unchanged
                if (offset > 0)
                {
                    outputStream.Write(inputFileData, 0, offset);
                }

                // Prepare the buffer starting at offset
                byte[] processedData = new byte[sizeFromOffset - remainingBytes];
                // Only the whole-block part after the offset is copied, because the incomplete
                // tail is written straight from inputFileData.
                Array.Copy(inputFileData, offset, processedData, 0, processedData.Length);

                // Process complete 128-byte blocks starting at offset
                for (int i = 0; i < completeSpritesCount; i++)
                {
                    byte[] block = new byte[128];
                    // Each block is copied into a fresh array because Process128Block rewrites its
                    // argument in place.
                    Array.Copy(processedData, i * 128, block, 0, 128);

                    Process128Block(block);

                    // Only the leading planes are written, so with -2bpp each 128-byte input block
                    // becomes 64 output bytes. The output offsets then shift away from the input
                    // offsets for everything after the first block.
                    outputStream.Write(block, 0, numBytesToWrite);
                }

                // Write any remaining bytes exactly as they are, no processing
                if (remainingBytes > 0)
                {
                    // The tail starts right after the last complete block in the input, which is
                    // offset + completeSpritesCount * 128. It is copied byte for byte.
                    outputStream.Write(inputFileData, offset + completeSpritesCount * 128, remainingBytes);
                }
            }

            Console.ForegroundColor = ConsoleColor.Green;
            if (programLanguage == "Greek")
                Console.WriteLine("Το αρχείο εξόδου " + outputFilePath + " δημιουργήθηκε.");
            else
                Console.WriteLine("Output written to " + outputFilePath + ".");
            Console.WriteLine("");
            Console.ResetColor();
            return;
        }
        catch (Exception ex)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (programLanguage == "Greek")
                Console.WriteLine("Σφάλμα: " + ex.Message);
            else
                Console.WriteLine("Error: " + ex.Message);

            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        // This local function reads the captured programLanguage. The spaces argument indents each
        // line: four spaces inside the usage text, and none when it follows an error message.
        void InfoOn_nn_decOrHex(string spaces = "")
        {
            if (programLanguage == "Greek")
            {
                Console.WriteLine(spaces + "Ο αριθμός nn μπορεί να είναι δεκαδικός ή δεκαεξαδικός.");
                Console.WriteLine(spaces + "Εάν περιλαμβάνεται ένα γράμμα εκ των A, B, C, D, E, F, θα θεωρείται αυτομάτως δεκαεξαδικός.");
                Console.WriteLine(spaces + "Εάν προηγείται ή ακολουθεί το σύμβολο $ ή το γράμμα h, επίσης θα θεωρείται δεκαεξαδικός.");
                Console.WriteLine(spaces + "Αλλιώς, θα θεωρείται δεκαδικός αριθμός.");
            }
            else
            {
                Console.WriteLine(spaces + "The number nn can be either decimal or hexadecimal.");
                Console.WriteLine(spaces + "If it contains any of the letters A, B, C, D, E, or F, it will be automatically considered hexadecimal.");
                Console.WriteLine(spaces + "If it is prefixed or suffixed with the symbol $ or the letter h, it will also be considered hexadecimal.");
                Console.WriteLine(spaces + "Otherwise, it will be considered a decimal number.");
            }
        }
    }

    /// <summary>
    /// Parses as an unsigned 64-bit value. Anything above int.MaxValue, even too long for 64 bits,
    /// yields int.MaxValue, which is beyond any file that is read. An unparsable string yields 0
    /// instead of throwing.
    /// </summary>
    static int HexToDec(string hexString)
    {
        // A bare catch follows the OverflowException catch, so any other conversion failure
        // returns 0 and no exception from parsing reaches the caller.
        try
        {
            // Convert hex string to decimal
            return (int)Math.Min(Convert.ToUInt64(hexString, 16), int.MaxValue);
        }
        catch (OverflowException)
        {
            return int.MaxValue;
        }
        catch
        {
            // If conversion fails, return 0 (invalid input)
            return 0;
        }
    }

    /// <summary>
    /// Returns true when the trimmed, upper-cased string contains only 0–9 and A–F, so a "0x"
    /// prefix or a sign makes it false. An all-digit string also passes, which is why Main tries
    /// IsDecimal first.
    /// </summary>
    static bool IsHex(string hexString)
    {
        if (string.IsNullOrWhiteSpace(hexString))
            return false;

        // Normalize to uppercase for hex digit check
        hexString = hexString.Trim().ToUpper();

        // Hex digits only 0-9, A-F
        foreach (char c in hexString)
        {
            if (!"0123456789ABCDEF".Contains(c))
                return false;
        }

        return true;
    }

    static bool IsDecimal(string decString)
    {
        // A null, empty or all-whitespace value is rejected before parsing. With
        // NumberStyles.None, TryParse then accepts only plain digits, with no sign, spaces or
        // thousands separators.
        if (string.IsNullOrWhiteSpace(decString))
            return false;

        // Check for decimal point or comma, reject if found
        if (decString.Contains('.') || decString.Contains(','))
            return false;

        // Only allow digits 0-9, no sign, no 0x, etc. Any count of digits is decimal, even above int.MaxValue.
        if (!BigInteger.TryParse(decString, NumberStyles.None, CultureInfo.InvariantCulture, out BigInteger result))
            return false;

        // Allow zero or positive integers only
        return result >= 0;
    }

    /// <summary>
    /// Swaps each even-indexed byte with the byte after it, so 0x12 0x34 becomes 0x34 0x12. If the
    /// length is odd, the last byte stays where it is.
    /// </summary>
    static void SwapPairsInBuffer(byte[] block)
    {
        for (int i = 0; i < block.Length; i += 2)
        {
            // The break only matters for an odd length. The 128-byte buffers passed in here never
            // trigger it.
            if (i + 1 >= block.Length) break;

            byte temp = block[i];
            block[i] = block[i + 1];
            block[i + 1] = temp;
        }
    }

    /// <summary>
    /// The input block is read as four 32-byte quarters of a 16×16 sprite in the order top-left,
    /// top-right, bottom-left, bottom-right. Each quarter holds 8 rows of 4 bytes, one byte per
    /// bitplane for 8 pixels. The output puts plane p at bytes 32p to 32p+31, with 2 bytes per row
    /// for 16 rows, and the bytes of each row pair swapped.
    /// </summary>
    static void Process128Block(byte[] block)
    {
        // A separate buffer is needed because writing in place would clobber input not yet read.
        // For example, group 0 row 0 writes plane 1 to index 32, which is where group 1 row 0
        // plane 0 still sits.
        byte[] buffer = new byte[128];

        for (int group = 0; group < 4; group++)
        {
            int leftRight = (group % 2) * 8;     // 0 = left (0–7), 8 = right (8–15)
            int baseRow = (group / 2) * 8;        // 0 = top, 8 = bottom

            for (int row = 0; row < 8; row++)
            {
                // Each row uses 4 input bytes and each group uses 32. For group 1, row 3 this
                // gives 32 + 12 = 44.
                int inBase = group * 32 + row * 4;

                // Bytes 0–3 into bitplanes
                byte b0 = block[inBase];      // bitplane 0
                byte b1 = block[inBase + 1];  // bitplane 1
                byte b2 = block[inBase + 2];  // bitplane 2
                byte b3 = block[inBase + 3];  // bitplane 3

                // The group's vertical half plus the row within it gives the sprite row from 0 to
                // 15. Group 1 row 3 is row 3, and group 2 row 3 is row 11.
                int y = baseRow + row;
                int byteInRow = leftRight / 8;

                // Each plane row holds two bytes, left and right. For group 1 row 3, y is 3 and
                // byteInRow is 1, so plane 0 goes to index 7 and plane 2 goes to 64 + 7 = 71.
                buffer[y * 2 + byteInRow] = b0;
                buffer[32 + y * 2 + byteInRow] = b1;
                buffer[64 + y * 2 + byteInRow] = b2;
                buffer[96 + y * 2 + byteInRow] = b3;
            }
        }

        // The swap reverses the two bytes of every row, so the right half now comes first. Plane 0
        // of group 1 row 3 moves from index 7 to index 6.
        SwapPairsInBuffer(buffer);
        // Copies the result back into the caller's array, which Main then writes in part or in
        // full.
        Array.Copy(buffer, block, 128);
    }
}
