/*
 * Checks that RecorderSettingContext saves a recording unit's path to its JSON file. A new context
 * on the same file must read the path back for a unit of the same type and give null for a type
 * that was never saved.
 */
namespace ElviLor.Enc.Net.Tests;

public class RecorderSettingContextTests
{
    class RecordingUnit(Type type) : IRecordingUnit
    {
        public Type? Type => type;
        public PubSubType PubSubType => PubSubType.Publisher;
        public string? RecordingPath { get; set; }
        public IObservable<IRecordingStatus> Status => throw new NotSupportedException();
        public void Update() { }
    }

    [Fact]
    public async Task SavedPathComesBackInANewInstance()
    {
        // A fresh GUID name keeps test runs apart; the file does not exist until the first save.
        var file = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.json");
        try
        {
            await new RecorderSettingContext(file).UpdateSettingAsync(new RecordingUnit(typeof(Sample)) { RecordingPath = "/data/run1" });

            var reopened = new RecorderSettingContext(file);
            Assert.Equal("/data/run1", reopened.GetSetting(new RecordingUnit(typeof(Sample)))?.RecordingPath);
            Assert.Null(reopened.GetSetting(new RecordingUnit(typeof(Inner))));
        }
        finally
        {
            File.Delete(file);
        }
    }
}
