// Billing stand-in for Stripe.js, loaded by the example in its place. The card field is a plain
// input, and every payment method request is declined: it never answers paid.
function Stripe(key) {
    return {
        elements: function () {
            return {
                create: function (type) {
                    return {
                        mount: function (selector) {
                            var input = document.createElement('input');
                            input.className = 'form-control';
                            input.placeholder = 'Card number';
                            document.querySelector(selector).replaceChildren(input);
                        }
                    };
                }
            };
        },
        createPaymentMethod: function (options) {
            return Promise.resolve({ error: { type: 'card_error', code: 'card_declined', message: 'Your card was declined.' } });
        }
    };
}
