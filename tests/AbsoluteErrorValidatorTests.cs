/*
 * Checks that AbsoluteErrorValidator rejects every monitoring sample and builds its error text
 * from the channel and the sample's type name.
 */
namespace ElviLor.Enc.Net.Tests;

public class AbsoluteErrorValidatorTests
{
    record MonitoringSample(ChannelType Channel, object? Sample) : IMonitoringSample;

    [Fact]
    public void EverySampleFailsWithItsChannelAndType()
    {
        var validator = new AbsoluteErrorValidator();

        var result = validator.Validate(new MonitoringSample(ChannelType.Udp, new Sample()));
        Assert.False(result.IsValid);
        Assert.Equal("Udp Sample 에러가 발생했습니다.", result.Error);

        var empty = validator.Validate(new MonitoringSample(ChannelType.Tcp, null));
        Assert.False(empty.IsValid);
        // A null sample leaves the type name empty, so two spaces separate the channel from the
        // message.
        Assert.Equal("Tcp  에러가 발생했습니다.", empty.Error);
    }
}
