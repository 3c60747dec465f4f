// Namespaces that only a using directive names; an empty declaration is enough for the compiler.
namespace EVVIVO.Model { }
namespace EVVIVO.Api.Serialize { }
namespace EVVIVO.Api.Util.DataConvert { }
namespace EVVIVO.Api.Model.Base { }
namespace EVVIVO.Api.Model.BasicArchivesModel { }
namespace EVVIVO.Api.Model.SetModel { }
namespace EVVIVO.Api.Model.PurModel { }
namespace EVVIVO.Api.Model.XS { }
namespace EVVIVO.Api.CO.Bus.MP { }
namespace KL.Model.AS { }
namespace BriroRen.PrintData { }
