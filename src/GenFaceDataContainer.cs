/*
 * Nests a plain holder for one face record: face and person ids, a person name, another id and raw
 * bytes.
 */
namespace DPTerminal
{
    public class GenFaceDataContainer
    {
        public class TmpFaceContainer
        {
            public int IdFace { get; set; }
            public int IdPerson { get; set; }
            public string PersonName { get; set; }
            public int IdIdentifikační_data { get; set; }
            public byte[] JSON_obsah { get; set; }
        }


    }
}
