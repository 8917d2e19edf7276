/*
 * These tests run the two converter programs through the dotnet host, feed them generated byte
 * files, and compare what they write with a layout computed in the test. Each test instance gets
 * its own temporary folder, and Dispose deletes it. Run fails the test on any nonzero exit code,
 * so error cases are expected to exit with 0 and report only through standard output. ToPce builds
 * the expected PC Engine bytes, and Bytes supplies predictable input.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

// Starts the built p2PCEs and PCEs2p as a user does, in a temporary working folder with relative
// file names, and checks the files they write.
public class ProgramTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so no test sees another test's files.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory("pce-tests").FullName;

    public void Dispose() => Directory.Delete(folder, true);

    string Run(string program, params string[] args)
    {
        var start = new ProcessStartInfo("dotnet")
        {
            WorkingDirectory = folder,
            RedirectStandardOutput = true,
            StandardOutputEncoding = Encoding.UTF8,
        };
        // The program assemblies are expected beside the test assembly. ArgumentList passes each
        // argument unsplit, so values with '$' or Greek letters arrive exactly as written.
        start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, program + ".dll"));
        foreach (var arg in args) start.ArgumentList.Add(arg);
        using var process = Process.Start(start)!;
        // The output is read to the end before waiting. Waiting first could block if the child
        // fills the pipe buffer.
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        Assert.Equal(0, process.ExitCode);
        return output;
    }

    void Write(string name, byte[] data) => File.WriteAllBytes(Path.Combine(folder, name), data);

    byte[] Read(string name) => File.ReadAllBytes(Path.Combine(folder, name));

    /// <summary>
    /// Byte i is i * seed + 1 truncated to 8 bits. For example, seed 3 gives 1, 4, 7, and so on.
    /// With seed 1, index 255 wraps to 0.
    /// </summary>
    static byte[] Bytes(int count, int seed = 1) =>
        Enumerable.Range(0, count).Select(i => (byte)(i * seed + 1)).ToArray();

    // The PC Engine sprite for the 128-byte planar sprite at 'at': tile t, row r, bitplane p goes to
    // plane p, line (t / 2) * 8 + r, and the byte of that line's pair left after the pair swap.
    static byte[] ToPce(byte[] planar, int at)
    {
        var pce = new byte[128];
        for (int i = 0; i < 128; i++)
        {
            // Worked example: i = 37 gives tile 1, row 1, plane 1, so the byte goes to 32 + 1 * 2
            // + 0 = 34. i = 0 goes to 1, so even tiles fill the second byte of each pair.
            int tile = i / 32, row = i % 32 / 4, plane = i % 4;
            pce[plane * 32 + (tile / 2 * 8 + row) * 2 + 1 - tile % 2] = planar[at + i];
        }
        return pce;
    }

    [Fact]
    public void P2PCEs_ConvertsEverySpriteAndCopiesTheTail()
    {
        byte[] input = Bytes(2 * 128 + 5);
        Write("in.bin", input);

        Assert.Contains("Output written to out.bin.", Run("p2PCEs", "in.bin", "out.bin"));

        // Two whole sprites are converted, and the 5 leftover bytes are copied unchanged.
        Assert.Equal(ToPce(input, 0).Concat(ToPce(input, 128)).Concat(input[256..]), Read("out.bin"));
    }

    [Theory]
    [InlineData("-1bpp", 1)]
    [InlineData("-2BPP", 2)]
    [InlineData("-3bpp", 3)]
    [InlineData("-4bpp", 4)]
    [InlineData("-1bpp -3bpp", 3)]
    public void P2PCEs_WritesOnlyTheChosenPlanes(string flags, int planes)
    {
        byte[] input = Bytes(3 + 2 * 128 + 5, 3);
        Write("in.bin", input);

        // "-1bpp -3bpp" expects 3 planes, so the last plane flag decides.
        Run("p2PCEs", flags.Split(' ').Concat(new[] { "-offset=3", "in.bin", "out.bin" }).ToArray());

        // The input still advances 128 bytes per sprite (3, then 131, tail at 259). Each output
        // sprite keeps only its first 32 bytes per chosen plane.
        var expected = input[..3].Concat(ToPce(input, 3)[..(32 * planes)])
            .Concat(ToPce(input, 131)[..(32 * planes)]).Concat(input[259..]);
        Assert.Equal(expected, Read("out.bin"));
    }

    /// <summary>
    /// Option names are matched in any case. "16" is read as decimal, while "$10", "10h" and "1A"
    /// are read as hex.
    /// </summary>
    [Theory]
    [InlineData("-offset=16", 16)]
    [InlineData("-p=1A", 26)]
    [InlineData("-padding=$10", 16)]
    [InlineData("-OFFSET=10h", 16)]
    public void Offset_BothProgramsKeepThePrefixAndConvertFromThere(string option, int offset)
    {
        byte[] input = Bytes(offset + 128 + 7, 5);
        Write("in.bin", input);

        Run("p2PCEs", "in.bin", "out.bin", option);
        Assert.Equal(input[..offset].Concat(ToPce(input, offset)).Concat(input[(offset + 128)..]), Read("out.bin"));

        // Converting back with the same offset must restore the original bytes exactly.
        Run("PCEs2p", "out.bin", "back.bin", option);
        Assert.Equal(input, Read("back.bin"));
    }

    [Fact]
    public void PCEs2p_GivesBackTheInputOfP2PCEs()
    {
        // The 100-byte tail is shorter than a sprite and must survive the round trip.
        byte[] input = Bytes(3 * 128 + 100, 7);
        Write("in.bin", input);
        Run("p2PCEs", "in.bin", "out.bin");

        Assert.Contains("Output written to back.bin.", Run("PCEs2p", "out.bin", "back.bin"));

        Assert.Equal(input, Read("back.bin"));
    }

    [Theory]
    [InlineData(1)]
    [InlineData(2)]
    [InlineData(3)]
    public void PCEs2p_ReadsSpritesOfTheChosenPlanesAndZeroesTheRest(int planes)
    {
        // Planar sprites whose missing bitplanes are zero, so that their fewer planes say all.
        byte[] input = Bytes(3 + 2 * 128 + 5, 3).Select((b, i) => i < 3 || i >= 259 || (i - 3) % 4 < planes ? b : (byte)0).ToArray();
        Write("in.bin", input);
        string flag = "-" + planes + "bpp";
        Run("p2PCEs", "in.bin", "out.bin", flag, "-p=3");
        // For example, with 2 planes: 3 + 128 + 5 = 136 bytes.
        Assert.Equal(3 + 2 * 32 * planes + 5, Read("out.bin").Length);

        Run("PCEs2p", flag, "-p=3", "out.bin", "back.bin");

        Assert.Equal(input, Read("back.bin"));
    }

    [Theory]
    [InlineData("p2PCEs")]
    [InlineData("PCEs2p")]
    public void Overwrite_IsRefusedUnlessAsked(string program)
    {
        Write("in.bin", Bytes(128));
        Write("out.bin", Bytes(3));

        // A refusal still exits with 0 and leaves the existing file as it was.
        Assert.Contains("Error: The output file 'out.bin' exists.", Run(program, "in.bin", "out.bin"));
        Assert.Equal(Bytes(3), Read("out.bin"));

        Run(program, "in.bin", "out.bin", "-o");
        // One 128-byte sprite at the default four planes stays 128 bytes in either direction.
        Assert.Equal(128, Read("out.bin").Length);
        Write("out.bin", Bytes(3));
        Run(program, "in.bin", "out.bin", "-overwrite");
        Assert.Equal(128, Read("out.bin").Length);
    }

    [Theory]
    [InlineData("p2PCEs", "-el")]
    [InlineData("p2PCEs", "-ελληνικά")]
    [InlineData("PCEs2p", "-GR")]
    [InlineData("PCEs2p", "-greek")]
    [InlineData("PCEs2p", "-ελ")]
    public void Greek_ShowsUsageAndMessagesInGreek(string program, string flag)
    {
        // Given only the language flag, the program prints its usage text.
        string usage = Run(program, flag);
        Assert.Contains("Χρήση:", usage);
        Assert.DoesNotContain("Usage:", usage);

        Assert.Contains("Το αρχείο εισόδου 'in.bin' δε βρέθηκε.", Run(program, flag, "in.bin", "out.bin"));
        Write("in.bin", Bytes(128));
        Assert.Contains("Το αρχείο εξόδου out.bin δημιουργήθηκε.", Run(program, flag, "in.bin", "out.bin"));
    }

    [Theory]
    [InlineData("p2PCEs", 128, "-4bpp")]
    [InlineData("PCEs2p", 32, "-1bpp")]
    public void Errors_AreReportedAndNothingIsWritten(string program, int spriteSize, string flag)
    {
        // With no arguments, the usage text is shown without mentioning a missing file.
        Assert.DoesNotContain("missing", Run(program));
        string oneFile = Run(program, "in.bin");
        Assert.Contains("Only one file argument is provided.", oneFile);
        Assert.Contains("> " + program + " <input file> <output file>", oneFile);

        Assert.Contains("Error: The input file 'in.bin' does not exist.", Run(program, "in.bin", "out.bin", flag));
        // spriteSize is one input sprite: 128 bytes for p2PCEs at 4 planes, or 32 bytes for PCEs2p
        // at 1 plane.
        Write("in.bin", Bytes(spriteSize + 1));
        Write("small.bin", Bytes(spriteSize - 1));
        Assert.Contains("Error: Output file path does not exist.", Run(program, "in.bin", "no/out.bin", flag));
        Assert.Contains("The offset argument doesn't have a value.", Run(program, "in.bin", "out.bin", flag, "-offset="));
        Assert.Contains("The offset argument value is invalid.", Run(program, "in.bin", "out.bin", flag, "-offset=$10h"));
        // spriteSize + 1 equals the file length, so an offset at the very end is rejected.
        Assert.Contains("The offset is beyond the file size.", Run(program, "in.bin", "out.bin", flag, "-offset=" + (spriteSize + 1)));
        Assert.Contains("Not enough space in the file for a sprite.", Run(program, "small.bin", "out.bin", flag));
        // Offset 2 leaves spriteSize - 1 bytes, one short of a sprite.
        Assert.Contains("Not enough space after the offset for a sprite.", Run(program, "in.bin", "out.bin", flag, "-offset=2"));
        // None of the failing runs may create the output file.
        Assert.False(File.Exists(Path.Combine(folder, "out.bin")));
    }
}
