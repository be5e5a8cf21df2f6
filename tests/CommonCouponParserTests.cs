/*
 * Builds WebClient download-completion answers by reflection and passes them to the static
 * ParseResult of the coupon request, redeem and restore parsers, then checks the flags, fields and
 * message on each result. A redeem answer is a '#'-separated list of fields, the refusal codes set
 * one flag each without counting as errors, and a few codes are errors shared by all three
 * parsers. Expected messages come from XCmnRes, so the tests hold whatever text the resources
 * carry.
 */
using System;
using System.ComponentModel;
using System.Net;
using System.Reflection;
using Xunit;
using Zenvodor.Common.Common.Online.Entity;
using Zenvodor.Common.Common.Online.Parser;
using Zenvodor.Common.Common.Res;

namespace Zenvodor.Tests
{
	/// <summary>
	/// Part 004: how the coupon pages' answers are read (request, redeem, restore), as CmnMPClient hands them over.
	/// </summary>
	public class CommonCouponParserTests
	{
		// The answer as WebClient delivers it to the DownloadStringCompleted handler.
		private static DownloadStringCompletedEventArgs Answer(string result, Exception error = null)
		{
			// The event args constructor is not public, so it is called by reflection with the
			// result, the error, cancelled set to false and no user state.
			return (DownloadStringCompletedEventArgs)Activator.CreateInstance(typeof(DownloadStringCompletedEventArgs),
				BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { result, error, false, null }, null);
		}

		[Fact]
		public void RedeemedCouponGivesItsPerk()
		{
			// Five fields in order: coupon id, coupon code, perk code, quantity (read as the int
			// 500) and description.
			RedeemCouponResult result = RedeemCouponParser.ParseResult(Answer("42#ABCD1234#aq2gld#500#Gold pack"));

			Assert.True(result.IsOk);
			Assert.False(result.HasError);
			Assert.Equal("42", result.CouponId);
			Assert.Equal("ABCD1234", result.CouponCode);
			Assert.Equal("aq2gld", result.PerkCode);
			Assert.Equal(500, result.PerkQuantity);
			Assert.Equal("Gold pack", result.PerkDescription);
		}

		/// <summary>
		/// Each refusal code from 10 to 13 sets exactly one of the four flags, and none of them
		/// sets HasError.
		/// </summary>
		[Theory]
		[InlineData("10", true, false, false, false)]
		[InlineData("11", false, true, false, false)]
		[InlineData("12", false, false, true, false)]
		[InlineData("13", false, false, false, true)]
		public void RefusedCouponSaysWhy(string answer, bool notFound, bool expired, bool alreadyUsed, bool minVersionOld)
		{
			RedeemCouponResult result = RedeemCouponParser.ParseResult(Answer(answer));

			Assert.False(result.IsOk);
			Assert.False(result.HasError);
			Assert.Equal(notFound, result.IsNotFound);
			Assert.Equal(expired, result.IsExpired);
			Assert.Equal(alreadyUsed, result.IsAlreadyUsed);
			Assert.Equal(minVersionOld, result.IsMinAppVersionOld);
		}

		[Fact]
		public void RedeemAnswerWithTooFewFieldsIsADataError()
		{
			// Four fields instead of five gives a data error. No partial result is kept: PerkCode
			// stays null even though the answer carried it.
			RedeemCouponResult result = RedeemCouponParser.ParseResult(Answer("42#ABCD1234#aq2gld#500"));

			Assert.False(result.IsOk);
			Assert.Null(result.PerkCode);
			Assert.Equal(XCmnRes.onlineDataError, result.ErrorMessage);
		}

		[Theory]
		[InlineData("998")]
		public void ServerFailureCodesAreServerErrors(string code)
		{
			RedeemCouponResult result = RedeemCouponParser.ParseResult(Answer(code));

			Assert.False(result.IsOk);
			Assert.True(result.HasError);
			Assert.Equal(code, result.ErrorCode);
			// The code is added after the server-error text, so "998" gives that text followed by
			// " (998)".
			Assert.Equal(XCmnRes.onlineServerError + " (" + code + ")", result.ErrorMessage);
		}

		[Fact]
		public void IncorrectParamsCodeIsAParamsError()
		{
			RequestCouponResult result = RequestCouponParser.ParseResult(Answer("999"));

			Assert.False(result.IsOk);
			Assert.True(result.HasError);
			Assert.Equal("999", result.ErrorCode);
			// Unlike "998", this message has no code appended, and the coupon code stays null.
			Assert.Equal(XCmnRes.onlineParamsError, result.ErrorMessage);
			Assert.Null(result.CouponCode);
		}

		[Fact]
		public void CustomMessageIsShownAsSent()
		{
			// Everything after the "XXX#" prefix becomes the message, with no resource text around
			// it.
			RestoreCouponResult result = RestoreCouponParser.ParseResult(Answer("XXX#Coupons are not available"));

			Assert.False(result.IsOk);
			Assert.True(result.HasError);
			Assert.Equal("Coupons are not available", result.ErrorMessage);
		}

		[Fact]
		public void CustomMessageWithoutTextIsAServerError()
		{
			RestoreCouponResult result = RestoreCouponParser.ParseResult(Answer("XXX"));

			Assert.True(result.HasError);
			// With no text after the prefix, the answer falls back to the server-error message
			// with the fixed suffix shown.
			Assert.Equal(XCmnRes.onlineServerError + " (!777!)", result.ErrorMessage);
		}

		[Fact]
		public void EmptyAnswerIsAnError()
		{
			// An empty body is an error rather than a successful request with an empty coupon code
			// (compare the last test).
			RestoreCouponResult result = RestoreCouponParser.ParseResult(Answer(""));

			Assert.False(result.IsOk);
			Assert.True(result.HasError);
			Assert.Equal(XCmnRes.onlineEmptyResultError, result.ErrorMessage);
		}

		[Fact]
		public void AnswerOverTheSizeLimitIsRefused()
		{
			// A 101-character body is refused with the unexpected-error message before it can be
			// taken as a coupon code.
			RequestCouponResult result = RequestCouponParser.ParseResult(Answer(new string('A', 101)));

			Assert.False(result.IsOk);
			Assert.True(result.HasError);
			Assert.Null(result.CouponCode);
			Assert.Equal(XCmnRes.onlineUnexpectedError, result.ErrorMessage);
		}

		[Fact]
		public void FailedDownloadIsACommunicationError()
		{
			// Reading Result throws while Error is set, so this answer must produce the
			// communication message and not an exception.
			RedeemCouponResult result = RedeemCouponParser.ParseResult(Answer(null, new WebException("connection refused")));

			Assert.False(result.IsOk);
			Assert.True(result.HasError);
			Assert.Equal(XCmnRes.onlineCommunicationError, result.ErrorMessage);
		}

		[Fact]
		public void RequestedCouponCodeIsTheAnswer()
		{
			// On success the whole body is the coupon code, with no field splitting.
			RequestCouponResult result = RequestCouponParser.ParseResult(Answer("QWERTY12"));

			Assert.True(result.IsOk);
			Assert.Equal("QWERTY12", result.CouponCode);
		}
	}
}
