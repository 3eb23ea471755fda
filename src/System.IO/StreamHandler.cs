/*
 * Log handlers that write each formatted record as one line to a stream through a StreamWriter,
 * flushing after every record. FileHandler opens a write-only FileStream at a path and hands it to
 * the stream constructor. Dispose and Close release the writer once, and a second call does
 * nothing. The finalizer path leaves the writer alone.
 */
using System;
using System.IO;
using System.Text;

public class StreamHandler : LogHandler, IDisposable
{
    private StreamWriter _writer;

    public StreamHandler(Stream stream, Encoding encoding)
        : base()
    {
        _writer = new StreamWriter(stream, encoding);
    }

    public StreamHandler(Stream stream)
        : base()
    {
        _writer = new StreamWriter(stream);
    }

    ~StreamHandler()
    {
        Dispose(false);
    }

    public void Close()
    {
        Dispose();
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected override void Emit(LogRecord record)
    {
        _writer.WriteLine(Format(record));
        // Flushing on every record means each line reaches the stream before Emit returns.
        _writer.Flush();
    }

    private bool disposed = false;
    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            _writer.Dispose();
        }

        disposed = true;
    }
}

public class FileHandler : StreamHandler
{
    public FileHandler(string path, FileMode fileMode, Encoding encoding)
        : base(new FileStream(path, fileMode, FileAccess.Write), encoding)
    {

    }
}
