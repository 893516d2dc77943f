/*
 * Returns fixed OCHP SOAP envelopes for SelectEvseResponse, ControlEvseResponse and
 * ReleaseEvseResponse, each carrying result code ok and an accepted-and-processed description.
 * Each method holds a template with placeholder tokens and swaps them for a hard-coded directId
 * and ttl DateTime with string Replace, so every call gives identical text. The methods share no
 * state and may be called in any order.
 */
using System;

namespace com.selvenex.services.mppa.businessLayer.Models.BusinessLogic
{
    public static class MockingClass
    {
        public static string SelectResponse()
        {
            string directId = "25bd2063-6f0e-4409-842a-76d090fd5725";
            string ttlDate = "2021-07-26T09:02:28.503Z";
            string response = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><SelectEvseResponse xmlns=\"http://ochp.eu/1.3\" xmlns:ns2=\"http://ladenetz.de/invoice/131/\"><result><resultCode><resultCode>ok</resultCode></resultCode><resultDescription>Data accepted and processed.</resultDescription></result><directId>mockDirectId</directId><ttl><DateTime>dateToReplace</DateTime></ttl></SelectEvseResponse></soap:Body></soap:Envelope>";
            // Replace swaps every occurrence of a token; this template holds mockDirectId and
            // dateToReplace once each, so exactly one directId and one ttl value are set.
            var respToReturn = response.Replace("mockDirectId", directId).Replace("dateToReplace", ttlDate);
            return respToReturn;
        }
        public static string ControlResponse()
        {
            string directId = "cbfb23af-4d7f-4043-8ac3-5aec8a66912c";
            string ttlDate = "2021-07-26T09:02:28.503Z";
            // This template uses the token directIdToReplace, not mockDirectId, so the Replace
            // below must name this token or the placeholder stays in the output.
            string response = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><ControlEvseResponse xmlns=\"http://ochp.eu/1.3\" xmlns:ns2=\"http://ladenetz.de/invoice/131/\"><result><resultCode><resultCode>ok</resultCode></resultCode><resultDescription>Data accepted and processed.</resultDescription></result><directId>directIdToReplace</directId><ttl><DateTime>dateToReplace</DateTime></ttl></ControlEvseResponse></soap:Body></soap:Envelope>";
            var respToReturn = response.Replace("directIdToReplace", directId).Replace("dateToReplace", ttlDate);
            return respToReturn;
        }

        public static string ReleaseResponse()
        {
            // Uses the same directId as ControlResponse, so the Control and Release replies carry
            // one shared id.
            string directId = "cbfb23af-4d7f-4043-8ac3-5aec8a66912c";
            string ttlDate = "2021-07-26T09:02:28.503Z";
            string response = "<soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body><ReleaseEvseResponse xmlns=\"http://ochp.eu/1.3\" xmlns:ns2=\"http://ladenetz.de/invoice/131/\"><result><resultCode><resultCode>ok</resultCode></resultCode><resultDescription>Data accepted and processed.</resultDescription></result><directId>directIdToReplace</directId><ttl><DateTime>dateToReplace</DateTime></ttl></ReleaseEvseResponse></soap:Body></soap:Envelope>";
            var respToReturn = response.Replace("directIdToReplace", directId).Replace("dateToReplace", ttlDate);
            return respToReturn;
        }
    }
}
