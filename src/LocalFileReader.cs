/*
 * Opens a text file for reading one line at a time, first creating it empty if it does not exist.
 * ReadLine returns null once the end is reached.
 */
using System.IO;

public class LocalFileReader {

    private readonly string m_fileName;
    protected readonly StreamReader m_reader;

    public LocalFileReader(string i_fileName) {

        m_fileName = i_fileName;
        if (!File.Exists(m_fileName)) {
            File.CreateText(m_fileName).Close();
        }
        m_reader = File.OpenText(m_fileName);
    }

    /// <summary>
    /// Closes the stream when the object is finalized. Calling Close directly releases the file
    /// sooner.
    /// </summary>
    ~LocalFileReader() {
        Close();
    }

    public virtual string ReadLine() {

        if (!m_reader.EndOfStream) {
            return m_reader.ReadLine();
        }

        return null;
    }

    public void Close() {
        m_reader.Close();
    }
}
