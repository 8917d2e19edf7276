/*
 * Converts sprite data read from a file into a reordered 128-byte-per-sprite layout, writing the
 * result to a second file. Main reads the flags (language, input bitplanes, offset, overwrite),
 * picks the first two non-flag arguments as input and output paths, checks those paths and the
 * output drive, and only then reads the whole input into memory. Bytes before the offset are
 * copied through unchanged. The rest is cut into segments of 128 * bitPlanes / 4 bytes, each
 * zero-padded to 128 bytes and passed to ConvertBlock. ConvertBlock swaps the bytes of each 16-bit
 * word through SwapPairsInBuffer, then interleaves four planes; any trailing partial segment is
 * appended unconverted.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;

class Program
{
    static void Main(string[] args)
    {
        Console.OutputEncoding = Encoding.UTF8;
        Console.WriteLine("PC Engine sprites to planar graphics converter (PCEs2p.exe) v.1.0");
        Console.WriteLine("©2025 TorreLor (Telbevo)");
        Console.WriteLine("www.torrelor.example");
        Console.WriteLine("");

        // Counts recognised language, overwrite and offset flags, so that args.Length -
        // numOfExtraArgs estimates how many file arguments were given.
        int numOfExtraArgs = 0;
        string Language = "English";
        // Matching lowercases each argument, so "-EL" and "/Greek" also select Greek.
        var greekFlags = new[] { "-el", "/el", "-gr", "/gr", "-greek", "/greek", "-ελ", "/ελ", "-ελληνικά", "/ελληνικά", "-ελληνικα", "/ελληνικα" };
        if (args.Any(arg => greekFlags.Contains(arg.ToLower())))
        { // Set Greek language
            Language = "Greek";
        }
        // The bpp checks run in order 1, 2, 3, so when several are given the later check wins; for
        // example "-1bpp -3bpp" gives 3 bitplanes.
        int bitPlanes = 4; // Default number of bitplanes
        var bpp1Flags = new[] { "-1bpp", "/1bpp" };
        if (args.Any(arg => bpp1Flags.Contains(arg.ToLower())))
        { //Set 1 bpp
            bitPlanes = 1;
        }
        var bpp2Flags = new[] { "-2bpp", "/2bpp" };
        if (args.Any(arg => bpp2Flags.Contains(arg.ToLower())))
        { // Set 2 bpp
            bitPlanes = 2;
        }
        var bpp3Flags = new[] { "-3bpp", "/3bpp" };
        if (args.Any(arg => bpp3Flags.Contains(arg.ToLower())))
        { // Set 3 bpp
            bitPlanes = 3;
        }
        int OffsetNum = 0;
        string OffsetValue = "";
        // Unlike the other flags, these are exact, case-sensitive matches; the list holds Latin
        // and Greek-letter forms of -o in both cases.
        bool OverwriteFiles = args.Contains("-o") ||
            args.Contains("-O") ||
            args.Contains("/o") ||
            args.Contains("/O") ||
            args.Contains("-ο") ||
            args.Contains("-Ο") ||
            args.Contains("/ο") ||
            args.Contains("/Ο") ||
            args.Contains("-overwrite") ||
            args.Contains("/overwrite");
        bool OffsetFound = false;
        bool OffsetOnlyFound = false;
        var offsetFlags = new[] { "-p=", "/p=", "-padding=", "/padding=", "-offset=", "/offset=" };
        // Only the first argument that starts with an offset prefix is used, because the loop
        // breaks on it. Prefixes compare ignoring case, so "-OFFSET=10" matches.
        foreach (var arg in args)
        {
            var matchedKeyword = offsetFlags.FirstOrDefault(keyword => arg.StartsWith(keyword, StringComparison.OrdinalIgnoreCase));
            if (matchedKeyword != null)
            {
                // The value is whatever follows the matched prefix; "-p=" alone leaves it empty,
                // which is reported as a missing value only after the usage check.
                OffsetValue = arg[matchedKeyword.Length..];
                if (OffsetValue == "")
                {
                    OffsetOnlyFound = true;
                }
                OffsetFound = true;
                break;
            }
        }

        if (Language=="Greek") { numOfExtraArgs++; }
        if (OverwriteFiles) { numOfExtraArgs++; }
        if (OffsetFound) { numOfExtraArgs++; }

        // Report missing file arguments when any arguments are given
        if (args.Length + numOfExtraArgs > 0)
        {
            if (args.Length-numOfExtraArgs == 0)
            {
                Console.ForegroundColor= ConsoleColor.Red;
                if (Language == "Greek")
                {
                    Console.WriteLine("Τα ορίσματα για τα αρχεία εισόδου και εξόδου δεν έχουν δοθεί.");
                } else
                {
                    Console.WriteLine("Input and output files arguments are missing.");
                }
                Console.ResetColor();
            }
            if (args.Length-numOfExtraArgs == 1)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                if (Language == "Greek")
                {
                    Console.WriteLine("Έχει δοθεί όρισμα μόνο για ένα αρχείο.");
                }
                else
                {
                    Console.WriteLine("Only one file argument is provided.");
                }
                Console.ResetColor();
            }
        }
        // Fewer than two estimated file arguments ends the run after printing usage in the chosen
        // language.
        if (args.Length - numOfExtraArgs <2) { // Not enough arguments
            if (Language == "Greek")
            {
                Console.WriteLine("Χρήση:");
                Console.WriteLine("");
                Console.WriteLine("> PCEs2p <αρχείο εισόδου> <αρχείο εξόδου> [-offset=nn] [-1bpp | -2bpp | -3bpp | -4bpp] [-overwrite] [-el]");
                Console.WriteLine("");
                Console.WriteLine("Πληροφορίες ορισμάτων:");
                Console.WriteLine("");
                Console.WriteLine(" -offset=nn");
                Console.WriteLine("    Συνώνυμα: -p=nn, -padding=nn.");
                Console.WriteLine("    Μετατρέπει τα bytes τού αρχείου από τη συγκεκριμένη διεύθυνση (nn) και μετά.");
                // The local FormatOffsetText adds the shared explanation of decimal and
                // hexadecimal offset forms, indented by four spaces here.
                FormatOffsetText("    ");
                Console.WriteLine("    Η προεπιλεγμένη τιμή είναι μηδέν.");
                Console.WriteLine("");
                Console.WriteLine(" -1bpp | -2bpp | -3bpp | -4bpp");
                Console.WriteLine("    Μπορείτε να επιλέξετε πλήθος bitplanes για το αρχείο εισαγωγής, από 1 έως 4.");
                Console.WriteLine("    Μετά τη μετατροπή, τα γραφικά θα έχουν πάντα 4 bitplanes.");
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

            } else
            {
                Console.WriteLine("Usage:");
                Console.WriteLine("");
                Console.WriteLine("> PCEs2p <input file> <output file> [-offset=nn] [-1bpp | -2bpp | -3bpp | -4bpp] [-overwrite] [-el]");
                Console.WriteLine("");
                Console.WriteLine("Arguments details:");
                Console.WriteLine("");
                Console.WriteLine(" -offset=nn");
                Console.WriteLine("    Synonyms: -p=nn, -padding=nn.");
                Console.WriteLine("    Converts the file bytes starting from the specified address (nn) onward.");
                FormatOffsetText("    ");
                Console.WriteLine("    The default value is zero.");
                Console.WriteLine("");
                Console.WriteLine(" -1bpp | -2bpp | -3bpp | -4bpp");
                Console.WriteLine("    You may choose a number of bitplanes for the input file, from 1 to 4.");
                Console.WriteLine("    The output graphics will always have 4 bitplanes.");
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

        // Checked before parsing, so an empty value never reaches the decimal or hex tests.
        if (OffsetOnlyFound)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (Language == "Greek")
            {
                Console.WriteLine("Το όρισμα για το offset δεν έχει τιμή.");
            }
            else
            {
                Console.WriteLine("The offset argument doesn't have a value.");
            }
            Console.ResetColor();
            FormatOffsetText();
            Console.WriteLine("");
            return;
        }

        // Validate offset
        if (OffsetValue != "")
        {
            // Decimal is tried first, so an all-digit value such as "100" is always decimal 100,
            // never hex 0x100.
            if (IsDecimalNumber(OffsetValue))
            {
                // Values above int.MaxValue are clamped instead of throwing; the later
                // offset-versus-size check then rejects them.
                OffsetNum = (int)BigInteger.Min(BigInteger.Parse(OffsetValue), int.MaxValue);
            } else if (IsHexNumber(OffsetValue))
            {
                OffsetNum = HexToInt(OffsetValue);
            } else
            {
                bool InvalidOffsetValue = true;
                // Both marker forms become '$' so one test covers "$1F", "1Fh" and "1FH". The
                // length check below needs exactly one marker, so "$$10" or "1h0h" stay invalid,
                // and the marker must sit at the start or end. For example "10h" becomes "10$",
                // then "10", and gives 16.
                string offsetValueTrimmed = OffsetValue.Replace("h", "$").Replace("H", "$");
                if (offsetValueTrimmed.StartsWith('$') || offsetValueTrimmed.EndsWith('$'))
                {
                    if (offsetValueTrimmed.Replace("$","").Length+1 == OffsetValue.Length)
                    {
                        offsetValueTrimmed = offsetValueTrimmed.Replace("$", "");
                        if (IsHexNumber(offsetValueTrimmed))
                        {
                            InvalidOffsetValue = false;
                            OffsetNum = HexToInt(offsetValueTrimmed);
                        }
                    }
                }
                if (InvalidOffsetValue) {
                    Console.ForegroundColor = ConsoleColor.Red;
                    if (Language == "Greek")
                    {
                        Console.WriteLine("Το όρισμα για το offset δεν έχει έγκυρη τιμή.");
                    }
                    else
                    {
                        Console.WriteLine("The offset argument value is invalid.");
                    }
                    Console.ResetColor();
                    FormatOffsetText();
                    Console.WriteLine("");
                    return;
                }
            }
        }
        // Any argument starting with '-' or '/' counts as a flag, even an unrecognised one, so it
        // is never taken as a file path. The first other argument is the input and the second the
        // output; later ones are ignored.
        int inputIndex = -1;
        int outputIndex = -1;
        for (int argumentIndex=0; argumentIndex<args.Length; argumentIndex++)
        {
            if (!(args[argumentIndex].StartsWith('-') || args[argumentIndex].StartsWith('/')))
            {
                if (inputIndex == -1)
                {
                    inputIndex = argumentIndex;
                } else if (outputIndex == -1)
                {
                    outputIndex = argumentIndex;
                    break;
                }
            }
        }
        // A missing input index means no file argument at all; otherwise only the output is
        // missing.
        if (inputIndex == -1 || outputIndex == -1)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (Language == "Greek")
            {
                Console.WriteLine(inputIndex == -1 ? "Τα ορίσματα για τα αρχεία εισόδου και εξόδου δεν έχουν δοθεί." : "Έχει δοθεί όρισμα μόνο για ένα αρχείο.");
            }
            else
            {
                Console.WriteLine(inputIndex == -1 ? "Input and output files arguments are missing." : "Only one file argument is provided.");
            }
            Console.WriteLine("");
            Console.ResetColor();
            return;
        }
        string inputFilePath = args[inputIndex];
        string outputFilePath = args[outputIndex];
        // Extract and validate input file name
        string inputFileName = Path.GetFileName(inputFilePath);
        string outputFileName = Path.GetFileName(outputFilePath);

        // The file name part is checked against the stricter file-name character set, the whole
        // path against the path character set.
        if (inputFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (Language == "Greek")
            {
                Console.WriteLine("Σφάλμα: Το όνομα αρχείου εισαγωγής περιέχει μη έγκυρους χαρακτήρες.");
            }
            else
            {
                Console.WriteLine("Error: Input file name has invalid characters.");
            }
            Console.WriteLine("");
            Console.ResetColor();
            return;
        }
        if (inputFilePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (Language == "Greek")
            {
                Console.WriteLine("Σφάλμα: Η διαδρομή τού αρχείου εισαγωγής περιέχει μη έγκυρους χαρακτήρες.");
            } else
            {
                Console.WriteLine("Error: Input file path has invalid characters.");
            }
            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        // Validate output file name and path
        if (outputFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (Language == "Greek")
            {
                Console.WriteLine("Σφάλμα: Το όνομα αρχείου εξαγωγής περιέχει μη έγκυρους χαρακτήρες.");
            }
            else
            {
                Console.WriteLine("Error: Output file name has invalid characters.");
            }
            Console.WriteLine("");
            Console.ResetColor();
            return;
        }
        if (outputFilePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (Language == "Greek")
            {
                Console.WriteLine("Σφάλμα: Η διαδρομή τού αρχείου εξαγωγής περιέχει μη έγκυρους χαρακτήρες.");
            } else
            {
                Console.WriteLine("Error: Output file path has invalid characters.");
            }
            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        // Check if input file exists
        if (!File.Exists(inputFilePath))
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (Language == "Greek")
            {
                Console.WriteLine("Σφάλμα: Το αρχείο εισόδου '" + inputFilePath + "' δε βρέθηκε.");
            }
            else
            {
                Console.WriteLine("Error: The input file '" + inputFilePath + "' does not exist.");
            }
            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        // Check if output file exists
        if (File.Exists(outputFilePath) && !OverwriteFiles)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (Language == "Greek")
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

        // Check output path validity
        string outputDrive = Path.GetPathRoot(outputFilePath);
        if (string.IsNullOrEmpty(outputDrive))
        {
            outputDrive = Environment.CurrentDirectory; // Assume current drive if not specified
        }
        string outputDirectory = Path.GetDirectoryName(outputFilePath);
        if (string.IsNullOrEmpty(outputDirectory))
        {
            outputDirectory = "";
        }
        if (string.IsNullOrEmpty(outputDrive)) {
            outputDrive = ""; // Ensure it's not null for the check below
        }

        // Check if parent directory of output file exists
        string checkPath = "";
        try
        {
            // The output's parent directory is checked; a bare file name has no directory, so the
            // current directory is checked instead.
            checkPath = outputDirectory;
            if (string.IsNullOrEmpty(checkPath))
            {
                checkPath = outputDrive;
            }

            if (!Directory.Exists(checkPath))
            {
                Console.ForegroundColor = ConsoleColor.Red;
                if (Language == "Greek")
                {
                    Console.WriteLine("Σφάλμα: Η διαδρομή αρχείου εξόδου δεν υπάρχει.");
                }
                else
                {
                    Console.WriteLine("Error: Output file path does not exist.");
                }
                Console.WriteLine("");
                Console.ResetColor();
                return;
            }
        }
        catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException)
        {
            // Path contains invalid characters or is otherwise malformed
            Console.ForegroundColor = ConsoleColor.Red;
            if (Language == "Greek")
            {
                Console.WriteLine("Σφάλμα: " + ex.Message);
            }
            else
            {
                Console.WriteLine("Error: " + ex.Message);
            }
            Console.WriteLine("");
            Console.ResetColor();
            return;            
        }

        // Check if output drive is not optical and not read-only. DriveInfo throws for a network
        // share (\\server\share), which has no drive letter, so a share skips the drive checks.
        DriveInfo driveInfo = null;
        try
        {
            // If the constructor rejects outputDrive with ArgumentException, driveInfo stays null
            // and all the drive checks below are skipped.
            driveInfo = new(outputDrive);
        }
        catch (ArgumentException)
        {
        }
        // A drive counts as optical either by drive type or, when it is ready, by a CDFS file
        // system.
        if (driveInfo != null && (driveInfo.DriveType == DriveType.CDRom || (driveInfo.IsReady && driveInfo.DriveFormat == "CDFS")))
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (Language == "Greek")
            {
                Console.WriteLine("Σφάλμα: Δεν είναι δυνατή η εγγραφή σε μέσα που είναι μόνο για ανάγνωση (π.χ. CD/DVD).");
            }
            else
            {
                Console.WriteLine("Error: Cannot write to read-only media (e.g., CD/DVD).");
            }
            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        // Check file size safely
        FileInfo inputFile = new(inputFilePath);

        int fileSize = 0;
        try
        {
            // The checked cast throws OverflowException for inputs longer than int.MaxValue bytes,
            // since all later arithmetic and array sizes use int.
            checked
            {
                fileSize = (int)inputFile.Length;
            }
        }
        catch (OverflowException)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (Language == "Greek")
            {
                Console.WriteLine("Το αρχείο είναι υπερβολικά μεγάλο για να επεξεργαστεί.");
            }
            else
            {
                Console.WriteLine("The file is too large to be processed.");
            }
            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        if (driveInfo != null && driveInfo.IsReady)
        {
            // The free space is compared with the input file's size.
            if (driveInfo.AvailableFreeSpace < fileSize)
            {
                Console.ForegroundColor = ConsoleColor.Red;
                if (Language == "Greek")
                {
                    Console.WriteLine("Σφάλμα: Δεν υπάρχει αρκετός διαθέσιμος χώρος στον δίσκο.");
                }
                else
                {
                    Console.WriteLine("Error: There is not enough disk space available.");
                }
                Console.WriteLine("");
                Console.ResetColor();
                return;
            }
        }

        // Compute an input segment's size depending on the number of bitplanes it will be converted from
        int segmentSize = 128 * bitPlanes / 4;

        // Verify that there are enough bytes for at least one sprite in the file
        if (fileSize < segmentSize)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (Language == "Greek")
            {
                Console.WriteLine("Δεν υπάρχει αρκετός χώρος στο αρχείο για κάποιο sprite.");
            }
            else
            {
                Console.WriteLine("Not enough space in the file for a sprite.");
            }
            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        // Verify offset value is not beyond the file size
        if (OffsetNum >= fileSize)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (Language == "Greek")
            {
                Console.WriteLine("Το offset ξεπερνάει το μέγεθος του αρχείου.");
            }
            else
            {
                Console.WriteLine("The offset is beyond the file size.");
            }
            Console.WriteLine("");
            Console.ResetColor();
            return;
        } else if (fileSize - OffsetNum < segmentSize)
        {
            Console.ForegroundColor = ConsoleColor.Red;
            if (Language == "Greek")
            {
                Console.WriteLine("Δεν υπάρχει αρκετός χώρος μετά το offset για κάποιο sprite.");
            }
            else
            {
                Console.WriteLine("Not enough space after the offset for a sprite.");
            }
            Console.WriteLine("");
            Console.ResetColor();
            return;
        }

        // Open input file for reading
        try
        {
            // Read the entire file into memory
            byte[] inputBytes = File.ReadAllBytes(inputFilePath);
            // Positive and at least one segment long, given the checks above.
            int dataLength = fileSize - OffsetNum;

            // Determine how many full input segments we can process
            int iterations = dataLength / segmentSize;
            // For example, a 300-byte file at 4bpp with offset 0 gives 2 sprites and 44 leftover
            // bytes.
            int remainingBytes = dataLength % segmentSize;

            // Create the output file, replacing any existing one
            using FileStream outStream = new(outputFilePath, FileMode.Create, FileAccess.Write);
            // Keep the left offset part
            if (OffsetNum > 0) { outStream.Write(inputBytes, 0, OffsetNum); }

            // Creating arrays with adjusted length
            byte[] segments = new byte[dataLength - remainingBytes];
            Array.Copy(inputBytes, OffsetNum, segments, 0, segments.Length);
            // New byte arrays are zero-filled, so at fewer than 4 bitplanes the bytes of each
            // sprite after its segment stay zero; at 2bpp, bytes 64..127, the third and fourth
            // planes, are zero.
            byte[] sprites = new byte[iterations * 128];
            if (bitPlanes < 4)
            {
                // Pad each segment with zeros to a full 128-byte sprite
                for (int i = 0; i < iterations; i++)
                {
                    Array.Copy(segments, i * segmentSize, sprites, i * 128, segmentSize);
                }
            } else { 
                // At 4bpp a segment is already 128 bytes, so the segment array is used directly as
                // the sprite array.
                sprites = segments; 
            }

            for (int i = 0; i < iterations; i++)
            {
                // Each sprite is copied into its own buffer because ConvertBlock rewrites its
                // argument in place.
                byte[] block = new byte[128];
                // Copy the i-th 128-byte sprite
                Array.Copy(sprites, i * 128, block, 0, 128);

                // Convert sprite data to planar
                ConvertBlock(block);

                // Write converted block to output
                outStream.Write(block, 0, 128);
            }

            // Write leftover bytes (if any) unconverted
            if (remainingBytes > 0)
            {
                // The leftover bytes start after the last whole input segment, so the segment size
                // is used here, not 128. For example, at 2bpp with offset 16 and 15 whole segments,
                // they start at 16 + 15 * 64 = 976.
                outStream.Write(inputBytes, OffsetNum + iterations * segmentSize, remainingBytes);
            }

            Console.ForegroundColor = ConsoleColor.Green;
            if (Language == "Greek")
            {
                Console.WriteLine("Το αρχείο εξόδου " + outputFilePath + " δημιουργήθηκε.");
            }
            else
            {
                Console.WriteLine("Output written to " + outputFilePath + ".");
            }
            Console.WriteLine("");
            Console.ResetColor();
        }
        catch (Exception ex)
        {
            Console.ForegroundColor= ConsoleColor.Red;
            if (Language == "Greek")
            {
                Console.WriteLine("Σφάλμα: " + ex.Message);
            }
            else
            {
                Console.WriteLine("Error: " + ex.Message);
            }
            Console.WriteLine("");
            Console.ResetColor();
        }

        // Local function that reads the enclosing Language; the optional prefix indents its lines
        // inside the usage text and is empty after an offset error.
        void FormatOffsetText(string spaces = "")
        {
            if (Language == "Greek")
            {
                Console.WriteLine(spaces + "Ο αριθμός nn μπορεί να είναι δεκαδικός ή δεκαεξαδικός.");
                Console.WriteLine(spaces + "Εάν περιλαμβάνεται ένα γράμμα εκ των A, B, C, D, E, F, θα θεωρείται αυτομάτως δεκαεξαδικός.");
                Console.WriteLine(spaces + "Εάν προηγείται ή ακολουθεί το σύμβολο $ ή το γράμμα h, επίσης θα θεωρείται δεκαεξαδικός.");
                Console.WriteLine(spaces + "Αλλιώς, θα θεωρείται δεκαδικός αριθμός.");
                return;
            }
            Console.WriteLine(spaces + "The number nn can be either decimal or hexadecimal.");
            Console.WriteLine(spaces + "If it contains any of the letters A, B, C, D, E, or F, it will be automatically considered hexadecimal.");
            Console.WriteLine(spaces + "If it is prefixed or suffixed with the symbol $ or the letter h, it will also be considered hexadecimal.");
            Console.WriteLine(spaces + "Otherwise, it will be considered a decimal number.");
        }
    }
    /// <summary>
    /// Main calls this only after IsHexNumber has accepted the text, or after the '$'/'h' marker is
    /// removed and the text accepted.
    /// </summary>
    static int HexToInt(string hexString)
    {
        try
        {
            // The text is parsed as an unsigned 64-bit value. Values above int.MaxValue, even too
            // long for 64 bits, give int.MaxValue, which is beyond any file that is read.
            // Unparsable text returns 0.
            return (int)Math.Min(Convert.ToUInt64(hexString, 16), int.MaxValue);
        }
        catch (OverflowException)
        {
            return int.MaxValue;
        }
        catch
        {
            return 0;
        }
    }
    /// <summary>
    /// Accepts only hex digits in either case after trimming; no "0x" prefix, sign or marker is
    /// allowed, so "$1F" fails until the marker is stripped.
    /// </summary>
    static bool IsHexNumber(string hexString)
    {
        if (string.IsNullOrWhiteSpace(hexString))
        {
            return false;
        }

        hexString = hexString.Trim().ToUpper();
        foreach (char c in hexString)
        {
            if (!"0123456789ABCDEF".Contains(c))
            {
                return false;
            }
        }

        return true;
    }
    /// <summary>
    /// Accepts only plain digit strings of any length, such as "0100" (which parses as 100); a
    /// value holding any letter fails here and is then tried as hex.
    /// </summary>
    static bool IsDecimalNumber(string decString)
    {
        if (string.IsNullOrWhiteSpace(decString))
        {
            return false;
        }

        if (decString.Contains('.') || decString.Contains(','))
        {
            return false;
        }

        // NumberStyles.None rejects signs, whitespace and separators. Any count of digits is
        // decimal, even above int.MaxValue.
        if (!BigInteger.TryParse(decString, NumberStyles.None, CultureInfo.InvariantCulture, out BigInteger result))
        {
            return false;
        }

        return result >= 0;
    }
    /// <summary>
    /// Works in place; with the 128-byte blocks used here every byte has a partner, and an
    /// odd-length array would keep its last byte unchanged.
    /// </summary>
    static void SwapPairsInBuffer(byte[] block)
    {
        // Swaps the two bytes of each 16-bit word
        for (int i = 0; i < block.Length; i += 2)
        {
            // If there's no second byte to process (odd-length array), break
            if (i + 1 >= block.Length)
            {
                break;
            }

            byte temp = block[i];
            block[i] = block[i + 1];
            block[i + 1] = temp;
        }
    }
    /// <summary>
    /// Rewrites one 128-byte sprite in place; the caller must pass exactly 128 bytes, since every
    /// index below assumes that size.
    /// </summary>
    static void ConvertBlock(byte[] block)
    {
        // The swap happens before reordering, so "first byte of a line" below means the byte that
        // was second in the input word.
        SwapPairsInBuffer(block);

        // New array of the same length as block
        byte[] reordered = new byte[128];

        // The block holds four 32-byte planes (at 0, 32, 64 and 96), each with 16 lines of 2 bytes.
        // The output interleaves the four planes, 4 bytes per line.
        for (int pairIndex = 0; pairIndex < 4; pairIndex++)
        {
            // Even pairIndex takes the first byte of each line, odd pairIndex the second
            int subPair = pairIndex % 2 * 8;

            // pairIndex/2 = 0 => lines 0..7 - pairIndex/2 = 1 => lines 8..15
            int tOffset = pairIndex / 2 * 8;
            for (int t = 0; t < 8; t++)
            {
                // The current line index (0..15)
                int currentLine = tOffset + t;

                // One byte from each of the four planes
                byte byte0 = block[currentLine * 2 + subPair / 8];
                byte byte1 = block[32 + currentLine * 2 + subPair / 8];
                byte byte2 = block[64 + currentLine * 2 + subPair / 8];
                byte byte3 = block[96 + currentLine * 2 + subPair / 8];

                // Place them into 4 consecutive bytes in 'reordered'
                int newIndex = pairIndex * 32 + t * 4;
                reordered[newIndex] = byte0;
                reordered[newIndex + 1] = byte1;
                reordered[newIndex + 2] = byte2;
                reordered[newIndex + 3] = byte3;
            }
        }

        // Copy bytes of array reordered to the array block 
        Array.Copy(reordered, block, 128);
 
    }
}
