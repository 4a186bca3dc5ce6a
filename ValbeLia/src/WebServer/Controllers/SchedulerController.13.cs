using Microsoft.AspNetCore.Authorization;
using Grpc.Core;
using LicenseSpring;
using Microsoft.AspNetCore.Mvc;
using ValbeLia;
using ValbeLia.Controllers;
using ValbeLia.Services.Configuration;
using ValbeLia.WebServer.DataTransferObjects.Authentication;
using ValbeLia.WebServer.DataTransferObjects.Authentication.Configuration;
using ValbeLia.WebServer.DataTransferObjects.Configuration;
using ValbeLia.WebServer.DataTransferObjects.Connection;
using ValbeLia.WebServer.DataTransferObjects.Mobile;
using ValbeLia.WebServer.DataTransferObjects.Registration;
using ValbeLia.WebServer.DataTransferObjects.Scheduler;
using System.Security.Cryptography;
using System.Text.Json;
using BaCon = ValbeLia.Controllers.Base;

namespace ValbeLia.WebServer.Controllers
{
    public partial class SchedulerController : ControllerBase
    {
    }
}
