// Stand-in for the SourceAFIS fingerprint library (SourceAFIS.Simple), which no registry here
// serves: only the members that DPTerminal calls. It is no minutiae matcher, which would outgrow
// all its callers: Extract makes each template a SHA-256 digest of the fingerprint's image data,
// and Verify scores above 0 only when a probe template equals one of the candidate's, so only the
// very same image matches.
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace SourceAFIS.Simple
{
    public class Fingerprint
    {
        /// <summary>Height and width as 4-byte integers, then one gray byte a pixel.</summary>
        public byte[] AsImageData { get; set; }

        public byte[] Template { get; set; }
    }

    public class Person
    {
        public int Id { get; set; }

        public List<Fingerprint> Fingerprints { get; } = new List<Fingerprint>();
    }

    public class AfisEngine
    {
        public void Extract(Person person)
        {
            using (SHA256 sha256 = SHA256.Create())
            {
                foreach (Fingerprint fingerprint in person.Fingerprints)
                    fingerprint.Template = sha256.ComputeHash(fingerprint.AsImageData);
            }
        }

        /// <summary>1 when a probe template equals one of the candidate's, else 0.</summary>
        public float Verify(Person probe, Person candidate)
        {
            bool match = probe.Fingerprints.Any(p => candidate.Fingerprints.Any(c => p.Template.SequenceEqual(c.Template)));
            return match ? 1 : 0;
        }
    }
}
