/*
 * Reads little-endian integers, scans a stream for a four-byte signature, and converts between
 * packed MS-DOS date/time values and DateTime, which is what zip readers need. It also declares
 * the exception types those readers throw. FindSignature calls ReadInt to check each candidate, so
 * a short read there surfaces as BadReadException. Both methods move the stream position, and
 * callers rely on where it ends up. The two date helpers undo each other for in-range values with
 * even seconds.
 */
using System;
using System.IO;
using System.Text;
using Ionic.Utils.Zip;

namespace ZipSupport {
  class ZipHelper {
    protected internal static byte[] StringToByteArray(string value){return System.Text.ASCIIEncoding.ASCII.GetBytes(value);}//end method

    /// <summary>
    /// Copies bytes as chars from the start of the buffer until a zero byte, the end of the buffer
    /// or maxLength, whichever comes first; for example, bytes 'A','B',0,'C' with maxLength 10 give
    /// "AB".
    /// </summary>
    protected internal static string StringFromBuffer(byte[] buffer,int start,int maxLength ) {
      int length;
      char[] chars = new char[maxLength];
      for (length = 0; length< maxLength && ( length<buffer.Length && ( buffer[length]!=0 ) ); length++) {
        // Each byte becomes the char with the same code, so bytes above 127 map to Latin-1
        // characters.
        chars[length] = (char)buffer[length];
      } //end for
      return new string (chars,0,length);
    }//end method

    /// <summary>
    /// Reads four bytes, least significant first, so the bytes 01 02 03 04 give 0x04030201.
    /// </summary>
    protected internal static int ReadInt(System.IO.Stream stream) {
      int bytesRead=0;
      byte[] block=new byte[4];
      bytesRead=stream.Read(block,0,block.Length);
      if (bytesRead!=block.Length){ throw new Ionic.Utils.Zip.BadReadException(qbhdMbBdRu0cv6Jhkj.nQH3Gw5d76g0rlrCjp.y2D22d58d(1386)); }//end if
      return ((block[3]*256+block[2])*256+block[1])*256+block[0];
    }//end method

    /// <summary>
    /// Looks for the signature as it is stored on disk, least significant byte first, starting at
    /// the current position.
    /// </summary>
    protected internal static long FindSignature(System.IO.Stream stream,int signature) {
      long startPosition=stream.Position;
      int bufferSize=1024;
      byte[] signatureBytes=new byte[4];
      signatureBytes[0]=(byte)(signature>>24);
      signatureBytes[1]=(byte)((signature&0x00FF0000)>>16);
      signatureBytes[2]=(byte)((signature&0x0000FF00)>>8);
      // The low byte comes first in the stream, so it is the byte the scan matches on.
      signatureBytes[3]=(byte)(signature&0x000000FF);
      byte[] buffer=new byte[bufferSize];
      int bytesRead=0;
      bool found=false;
      do { 
        bytesRead=stream.Read(buffer,0,buffer.Length);
        if (bytesRead==0){break;}//end if
        for (int i=0;i<bytesRead;i++) {
          if (buffer[i]==signatureBytes[3]){ 
            // Steps back from the end of the read block to the matching byte, so ReadInt reads the
            // four bytes that start there.
            stream.Seek( (i-bytesRead), System.IO.SeekOrigin.Current);
            int candidate=ReadInt(stream);
            found=candidate==signature;
            if (found){break;} //end if
            // ReadInt advanced four bytes; going back three resumes one byte past the false match,
            // and the break forces a fresh read from that point.
            stream.Seek(-3,System.IO.SeekOrigin.Current);
            break;
          }//end if
        }//end for
      } while (!found); //end do
      if (!found){ 
        // If the signature is not found, the original position is restored and -1 is returned.
        stream.Seek(startPosition,System.IO.SeekOrigin.Begin);
        return -1;
      }//end if
      // The stream sits just past the signature, so subtracting four gives the offset of its first
      // byte; the result is 0 when the signature starts at the first byte read.
      return stream.Position-startPosition-4;
    }//end method

    /// <summary>
    /// The high 16 bits hold the date and the low 16 bits hold the time, laid out as in
    /// DateTimeToPacked.
    /// </summary>
    protected internal static System.DateTime PackedToDateTime(int packed) { 
      Int16 packedTime=(Int16)(packed & 0xffff);
      Int16 packedDate=(Int16)(( packed & 0xffff0000)>>16);
      int year=1980+ ((packedDate & 0xFE00)>>9);
      int month=(packedDate & 0x01E0)>>5;
      int day=(packedDate & 0x001F);
      int hour= (packedTime & 0xF800)>>11;
      int minute= (packedTime & 0x07E0)>>5;
      int second=(packedTime & 0x001F)*2;

      // This value is kept when the fields do not form a valid date (month 0, for example). In
      // that case the decoded fields are printed to the console and the current time is returned.
      DateTime result= DateTime.Now;

      try { 
        result= new DateTime(year,month,day,hour,minute,second,0);
      } catch { 
        Console.Write(qbhdMbBdRu0cv6Jhkj.nQH3Gw5d76g0rlrCjp.y2D22d58d(1460),year);
        Console.Write(qbhdMbBdRu0cv6Jhkj.nQH3Gw5d76g0rlrCjp.y2D22d58d(1526),month);
        Console.WriteLine(qbhdMbBdRu0cv6Jhkj.nQH3Gw5d76g0rlrCjp.y2D22d58d(1552),day);
        Console.WriteLine(qbhdMbBdRu0cv6Jhkj.nQH3Gw5d76g0rlrCjp.y2D22d58d(1574),hour,minute,second);
      }//end try
      return result;
    }//end method

    /// <summary>
    /// The date packs the day in bits 0-4, the month in 5-8 and the years since 1980 in 9-15. The
    /// time packs the second divided by two in 0-4, the minute in 5-10 and the hour in 11-15. For example,
    /// 2000-03-15 12:30:10 gives the date 15|96|10240 = 10351 and the time 5|960|24576 = 25541.
    /// Years outside 1980 to 2107 do not fit in seven bits and are cut by the mask.
    /// </summary>
    protected internal static int DateTimeToPacked( System.DateTime time) { 
      UInt16 packedDate=(UInt16)( ( time.Day & 0x1F) | ( (time.Month << 5) & 0x01E0) | ((time.Year-1980)<<9 & 0xFE00) );
      UInt16 packedTime=(UInt16)( ((time.Second/2) & 0x1f) | ((time.Minute<<5) & 0x07E0) | ((time.Hour << 11) & 0xF800) );
      return (packedDate << 16) | packedTime;
    }//end method
  }//end class
}//end namespace



namespace Ionic.Utils.Zip {
  ///<summary>
  /// Indicates that the Zip operation failed because the password was bad.
  ///</summary>
  public class BadPasswordException : System.Exception { 
    ///<summary> 
    /// Default ctor 
    ///</summary> 
    public BadPasswordException() { }
    ///<summary> 
    /// Ctor that takes a message 
    ///</summary>  
    public BadPasswordException(string message) : base(message) { }
  }

  ///<summary> 
  /// Indicates that an error occurred while reading the zip file. 
  ///</summary> 
  public class BadReadException : System.Exception { 
    ///<summary> 
    /// Default ctor 
    ///</summary>
    public BadReadException() { }
    ///<summary> 
    /// Ctor that takes a message 
    ///</summary> 
    public BadReadException(string message) : base(message) { }
  }

  ///<summary> 
  /// Indicates that the ZipFile instance is in the wrong state to complete the requested action. 
  ///</summary> 
  public class BadStateException : System.Exception { 
    ///<summary> 
    /// Default ctor 
    ///</summary> 
    public BadStateException() { } 
    ///<summary> 
    /// Ctor that takes a message 
    ///</summary> 
    public BadStateException(string message) : base(message) { }
  }
}//end namespace
