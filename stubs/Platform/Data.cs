// Stand-in for the platform's domain types (Brimerel.MIP.Platform.Domain): the members the module reads and writes.
using System;

namespace Brimerel.MIP.Platform.Domain
{
    public enum ApplicationVersion
    {
        Standard,
        DDE,
        Administration
    }

    public enum Activity
    {
        DATA_DOWNLOAD,
        SessionDownloadOpen,
        Run
    }

    public enum ImportFileType
    {
        Unknown,
        MgoFile,
        SkyFile,
        SkyAppFile
    }

    public enum PlateTemplateType
    {
        Predefined,
        UserDefined
    }

    public class ExceptionEvent : EventArgs
    {
        public string ErrorMessage { get; set; }
    }

    public class GenericEvent<T> : EventArgs
    {
        public bool Success { get; set; }

        public T Result { get; set; }
    }

    public class ApplicationSettings
    {
        public bool CommentRequired { get; set; }
    }

    public class User
    {
        public Guid Id { get; set; }

        public string DomainName { get; set; }
    }

    public class InstrumentType
    {
        public int ProductId { get; set; }

        public string Name { get; set; }

        public string Identifier { get; set; }
    }

    public class Instrument
    {
        public InstrumentType InstrumentType { get; set; }
    }

    public class Session
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public User User { get; set; }

        public DateTime CreationTime { get; set; }

        public Instrument Instrument { get; set; }

        public string XmlData { get; set; }

        public User ExecutedBy { get; set; }

        public DateTime ExecutionStart { get; set; }

        public DateTime ExecutionEnd { get; set; }
    }

    public class ImportItem
    {
        public string Name { get; set; }

        public string FilePath { get; set; }

        public bool Validated { get; set; }

        public bool CanImport { get; set; }

        public bool IsLegacy { get; set; }
    }

    public class PlateTemplate
    {
        public string Name { get; set; }

        public PlateTemplateType Type { get; set; }

        public int WellCount { get; set; }
    }

    public class CloudFile
    {
        public string Name { get; set; }

        public string Url { get; set; }

        public DateTime PublishedDate { get; set; }

        public int ProductId { get; set; }

        public string Instrument { get; set; }

        public string Technologies { get; set; }

        public string Tags { get; set; }
    }

    public static class InstrumentIdentification
    {
        /// <summary>Names an instrument by its identifier, or by its product id where it has none.</summary>
        public static string GetInstrumentName(int productId, string instrument = null)
        {
            return string.IsNullOrWhiteSpace(instrument) ? "Product " + productId : instrument;
        }
    }
}
