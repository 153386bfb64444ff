/*
 * Checks a message contract and the service adapter. An AssignNewUserEmailCommand survives a write
 * and read through DataContractSerializer with its id and email intact. ServiceAdapter turns a
 * BusinessException thrown inside the call into a response that carries the exception and is also
 * passed to its reporting callback. Warnings the service adds come back on the response of an
 * ExecuteAsync call.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using VBECS.Common2.Dto.User;
using VBECS.Common2.Message;
using VBECS.Common2.ServiceContract;
using Xunit;

namespace VBECS.Tests.Common2
{
    public class CommandTests
    {
        [Fact]
        public void Command_round_trips_through_the_data_contract_serializer()
        {
            var id = Guid.NewGuid();
            var serializer = new DataContractSerializer(typeof(AssignNewUserEmailCommand));
            var stream = new MemoryStream();
            serializer.WriteObject(stream, new AssignNewUserEmailCommand(id, new byte[] { 1 }, "a@b.org"));
            // Rewinds the stream so that ReadObject starts at the written XML rather than at its
            // end.
            stream.Position = 0;

            var read = (AssignNewUserEmailCommand)serializer.ReadObject(stream);

            Assert.Equal("a@b.org", read.NewUserEmail);
            Assert.Equal(id, read.Id);
        }

        [Fact]
        public void Adapter_catches_a_business_exception_and_returns_warnings()
        {
            DtoResponse reported = null;
            var adapter = new ServiceAdapter<INotifier>(new Notifier(), r => reported = r);

            // The lambda throws instead of returning, so the adapter's own handling produces the
            // response.
            var failed = adapter.Execute<int>(s => throw new BusinessException(BusinessExceptionEnum.NotFound, "gone"));
            var warned = adapter.ExecuteAsync(s => { s.AddWarning(BusinessWarningEnum.Miscellaneous, "w"); return 1; }, false).Result;

            Assert.True(failed.Response.HasException);
            Assert.Equal("gone", reported.Message);
            Assert.Equal("w", Assert.Single(warned.Response.Warnings).Message);
            // The callback receives the same response object that the adapter returned, not a
            // copy.
            Assert.Same(failed.Response, reported);
        }
    }
}
