// Message contracts of the label print service's SOAP operations Test and PrintWithData (non-wrapped document style).
namespace BriroRen.PrintService {
    using System.Runtime.Serialization;
    using System.ServiceModel;


    /// <summary>
    /// With IsWrapped false no wrapper element is added, so the Body member's own element is
    /// written straight into the SOAP body.
    /// </summary>
    [MessageContract(IsWrapped=false)]
    public class TestRequest {

        /// <summary>
        /// Name and Namespace set that element: TestRequestBody goes on the wire as Test in the
        /// tempuri namespace, not under its class name.
        /// </summary>
        [MessageBodyMember(Name="Test", Namespace="http://www.tempuri.org/", Order=0)]
        public TestRequestBody Body;

        public TestRequest() {
        }

        public TestRequest(TestRequestBody Body) {
            this.Body = Body;
        }
    }

    [DataContract(Namespace="http://www.tempuri.org/")]
    public class TestRequestBody {

        /// <summary>
        /// EmitDefaultValue false omits the element when the key is null, instead of writing an
        /// explicit nil.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string strAccess_Key;

        public TestRequestBody() {
        }

        public TestRequestBody(string strAccess_Key) {
            this.strAccess_Key = strAccess_Key;
        }
    }

    [MessageContract(IsWrapped=false)]
    public class TestResponse {

        /// <summary>
        /// The reply body is read from a TestResponse element in the same namespace.
        /// </summary>
        [MessageBodyMember(Name="TestResponse", Namespace="http://www.tempuri.org/", Order=0)]
        public TestResponseBody Body;

        public TestResponse() {
        }

        public TestResponse(TestResponseBody Body) {
            this.Body = Body;
        }
    }

    [DataContract(Namespace="http://www.tempuri.org/")]
    public class TestResponseBody {

        /// <summary>
        /// When the reply has no TestResult element, the field is left null.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string TestResult;

        public TestResponseBody() {
        }

        public TestResponseBody(string TestResult) {
            this.TestResult = TestResult;
        }
    }

    [MessageContract(IsWrapped=false)]
    public class PrintWithDataRequest {

        /// <summary>
        /// The print call follows the same pattern: its body goes out as a PrintWithData element
        /// directly in the SOAP body.
        /// </summary>
        [MessageBodyMember(Name="PrintWithData", Namespace="http://www.tempuri.org/", Order=0)]
        public PrintWithDataRequestBody Body;

        public PrintWithDataRequest() {
        }

        public PrintWithDataRequest(PrintWithDataRequestBody Body) {
            this.Body = Body;
        }
    }

    [MessageContract(IsWrapped=false)]
    public class PrintWithDataResponse {

        [MessageBodyMember(Name="PrintWithDataResponse", Namespace="http://www.tempuri.org/", Order=0)]
        public PrintWithDataResponseBody Body;

        public PrintWithDataResponse() {
        }

        public PrintWithDataResponse(PrintWithDataResponseBody Body) {
            this.Body = Body;
        }
    }

    [DataContract(Namespace="http://www.tempuri.org/")]
    public class PrintWithDataResponseBody {

        /// <summary>
        /// A missing result element leaves PrintWithDataResult null, so callers must check for null
        /// before using it.
        /// </summary>
        [DataMember(EmitDefaultValue=false, Order=0)]
        public string PrintWithDataResult;

        public PrintWithDataResponseBody() {
        }

        public PrintWithDataResponseBody(string PrintWithDataResult) {
            this.PrintWithDataResult = PrintWithDataResult;
        }
    }
}
